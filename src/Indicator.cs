/*
 * Drives a bar with left, right and title labels through a private copy of the bar's material, so
 * each indicator sets its own fill. Awake must run before SetData.
 */
using UnityEngine;
using UnityEngine.UI;

public class Indicator : MonoBehaviour {
    public Text LeftValue;
    public Text RightValue;
    public Text Title;
    public Image Bar;
    public Material mat;
    public void Awake()
    {
        var Barquita = Bar.GetComponent<Image>();
        mat = Instantiate(Barquita.material);
        Barquita.material = mat;
        mat.shader = Shader.Find("Dorvaria/BarShader");
    }
    public void SetData(string LeftValue,string RightValue,string Title,float BarValue)
    {
        this.LeftValue.text = LeftValue;
        this.RightValue.text = RightValue;
        this.Title.text = Title;
        BarValue = Mathf.Clamp(BarValue, 0, 1);
        // After clamping, the fill is scaled into the shader's range: 1.5 becomes 1 and is sent as
        // 0.64, and 0.5 is sent as 0.32.
        mat.SetFloat("_BarValue", BarValue * 0.64f);

    }
}
