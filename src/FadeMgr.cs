/*
 * Fades a renderer's material alpha toward a target over a set number of seconds, and hides the
 * renderer when the alpha ends at zero. DoFade stops whatever fade is running and starts a new
 * coroutine, so the latest request wins and starts from the material's present color. inprocess is
 * true from DoFade until the coroutine finishes. FADE_START is sent at the start of each fade, but
 * FADE_END only when the fade ends fully transparent. The optional FadeData callback runs after
 * the final color has been set.
 */
using UnityEngine;
using System.Collections;

public class FadeMgr : MonoBehaviour 
{
		/// <summary>
		/// One fade request: the target alpha, the duration in seconds and an optional callback
		/// that receives this manager and the same FadeData.
		/// </summary>
		public class FadeData
		{
		    public delegate void OnFadeDelegate(FadeMgr fmgr, FadeData  fadeData);
		    public FadeData(float TargetAlpha, float time, OnFadeDelegate OnFinishOperation)
			{
                this.alphaValue = TargetAlpha;
				this.inTime 	= time;				
				this.OnFinishOperation = OnFinishOperation;
			}
            public FadeData(float TargetAlpha, float time)
            {
                this.alphaValue = TargetAlpha;
                this.inTime = time;
                this.OnFinishOperation = null;
            }
            public float alphaValue;
			public float inTime;					
            public OnFadeDelegate OnFinishOperation;
		}
		
		public  Renderer		renderer;
		protected Material			material;
        public bool IgnoreNextFades=false;
        public 	 bool inprocess = false;
		void Awake()
		{			
			material = renderer.material;
			// A material that starts fully transparent is hidden at once rather than drawn
			// invisibly.
			if (material.color.a == 0){
				renderer.enabled = false;		
			}
			inprocess = false;
        }

		        
		
		public void DoFade(FadeData fadeData)
		{
          // Ignored requests leave any running fade going.
          if (IgnoreNextFades) return;

			// Unity's overloaded equality makes this true once the component has been destroyed.
			if (this==null){
				return;
			}
            // This stops every coroutine on the component, so an interrupted fade never runs its
            // callback.
            StopAllCoroutines();
            inprocess = true;
            StartCoroutine("FadeInCoroutine", fadeData);
        }
		
		IEnumerator FadeInCoroutine(FadeData fadeData)
        {
            MessageBox.SendEnumSMS(transform,ENUMSMS_TYPE.FADE_START);
            renderer.enabled = true;
			float currentTime = 0;
			Color targetColor  = new Color ( material.color.r, material.color.g, material.color.b,fadeData.alphaValue);
			Color initialColor = material.color;
			// With inTime 2, after 1 second the lerp factor is 0.5. Time is added after the yield,
			// so the first frame uses factor 0, and an inTime of 0 skips the loop.
			while(currentTime < fadeData.inTime)
			{
			material.color = Color.Lerp(initialColor,targetColor,currentTime/ fadeData.inTime);
                yield return null;
                currentTime += Time.deltaTime;
            }
            
			// Setting the exact target removes the gap left when the last step's factor stays
			// under 1.
			material.color = targetColor;
            
            if (material.color.a == 0)
			{
				renderer.enabled = false;
                MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.FADE_END);
            }


            if (fadeData.OnFinishOperation != null) fadeData.OnFinishOperation(this,fadeData);

            inprocess = false;
        }
    public void SetMaterialColor(Color color)
    {
        material.color = color;
    }
}
