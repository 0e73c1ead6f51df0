/*
 * Fades this object's sprite from its current alpha to zero over fadeTime seconds once
 * CallSelfDestruction is called, then destroys the object.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A trail ghost: fades its sprite out and then destroys itself.
/// </summary>
public class FaderScriptLevels : MonoBehaviour {

    public float fadeTime = 0.3f;

    public void CallSelfDestruction()
    {
        StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut()
    {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        Color color = sprite.color;
        float startAlpha = color.a;

        for (float t = 0; t < fadeTime; t += Time.deltaTime)
        {
            color.a = Mathf.Lerp(startAlpha, 0f, t / fadeTime);
            sprite.color = color;
            yield return null;
        }

        // The last frame's alpha stays just above zero; with fadeTime zero or less the loop never
        // runs and the object goes at once.
        Destroy(gameObject);
    }
}
