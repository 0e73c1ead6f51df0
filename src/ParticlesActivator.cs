using UnityEngine;

public class ParticlesActivator : MonoBehaviour {

    private ParticleSystem ps;

	// Use this for initialization
	void Start () {
        ps = GetComponentInChildren<ParticleSystem>();
        // Hides the particle object at start; ShowParticles calls Play without turning it back on.
        ps.gameObject.SetActive(false);
    }

    public void ShowParticles()
    {
        ps.Play();
    }
}
