/*
 * String selector that writes the chosen option into OutPut, both at start and after each left or
 * right step.
 */
using UnityEngine;
using UnityEngine.UI;
public class TextSelector :  BaseSelector<string>{
    public Text OutPut;

    protected override void InitContent(string content)
    {
        base.InitContent(content);
        OutPut.text = content;
    }

    protected override void SetContent(string content)
    {
        base.SetContent(content);
        OutPut.text = content;
    }
}
