using UnityEngine;

public class ParticlesActivator : MonoBehaviour {

    private ParticleSystem ps;

	// Use this for initialization
	void Start () {
        ps = GetComponentInChildren<ParticleSystem>();
        // Hides the particle object at start; ShowParticles turns it back on and plays it.
        ps.gameObject.SetActive(false);
    }

    public void ShowParticles()
    {
        ps.gameObject.SetActive(true);
        ps.Play();
    }
}
