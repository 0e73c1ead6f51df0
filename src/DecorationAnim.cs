using UnityEngine;

public class DecorationAnim : MonoBehaviour {
    private Animator anim;
    
    // Use this for initialization
    void Start () {
        anim = GetComponent<Animator>();
    }
    
    void OnBecameVisible() {
        // wait a moment before playing
        Invoke("Animate", 0.1f);
    }
    
    /// <summary>
    /// Invoked by name, so renaming this method stops the animation playing.
    /// </summary>
    void Animate() {
        anim.SetTrigger("Show");
    }
    
    void OnBecameInvisible() {
        anim.SetTrigger("Reset");
    }
}
