/*
 * Gives this object its own copy of its renderer's shared material with the configured render
 * queue, using the particle system's renderer when there is no plain renderer. The component then
 * disables itself and destroys the copy in OnDestroy.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour {
    Material mMat;
    public int renderQueue = 3000;

	// Use this for initialization
	void Start () {
        var ren = this.renderer;
	    if (ren == null)
	    {
	        var ps = this.GetComponent<ParticleSystem>();
	        if (ps != null)
	        {
	            ren = ps.renderer;
	        }
	    }

        if (ren != null)
        {
            mMat = new Material(ren.sharedMaterial);
            if (mMat.renderQueue != renderQueue)
            {
                mMat.renderQueue = renderQueue;
                ren.material = mMat;    
            }   
        }

        enabled = false;
	}
	
	// Destroy the new material
	void OnDestroy()
	{
       if(mMat != null)
       {
            Destroy(mMat);
       }
	}
}
