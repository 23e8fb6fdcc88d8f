/*
 * Generic selector that cycles through Options with wrap-around. It shows the chosen item through
 * the SetContent and InitContent hooks that subclasses override, and raises onChangeValue after
 * each change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class BaseSelector<T> : MonoBehaviour {

    public Text Title;
    public string TitleStr;
    public int currentOption;
    public List<T> Options = new List<T>();
    public delegate void OnChangeValue(BaseSelector<T> selector, int index);

    public event OnChangeValue onChangeValue;

    public void OnPressLeft()
    {
        currentOption--;
        if (currentOption < 0)
        {
            currentOption = Options.Count - 1;
        }

        SetContent(Options[currentOption]);
        if (onChangeValue != null) onChangeValue(this, currentOption);
    }

    public void OnPressRight()
    {
        currentOption++;
        // With three options, right from 2 gives 3 % 3 = 0, and left from 0 gives 2.
        currentOption = currentOption % Options.Count;
        SetContent(Options[currentOption]);
        if (onChangeValue != null) onChangeValue(this,currentOption);
    }
    protected virtual void SetContent(T content)
    {

    }
    protected virtual void InitContent(T content)
    {

    }
    protected virtual void Start()
    {
        Title.text = TitleStr;
        // Shows the first option without resetting currentOption.
        InitContent(Options[0]);

    }

}
