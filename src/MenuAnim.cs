using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Menu fades: blends a UI Image to a colour over time.
/// </summary>
public class MenuAnim : MonoBehaviour
{
    public static void FadeTo(GameObject target, Color color, float duration)
    {
        FadeTo(target, color, duration, 0f);
    }

    public static void FadeTo(GameObject target, Color color, float duration, float delay)
    {
        Image image = target.GetComponent<Image>();
        // A new fade replaces one still running.
        image.StopAllCoroutines();
        image.StartCoroutine(Fade(image, color, duration, delay));
    }

    static IEnumerator Fade(Image image, Color color, float duration, float delay)
    {
        yield return new WaitForSeconds(delay);

        Color start = image.color;
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            image.color = Color.Lerp(start, color, t / duration);
            yield return null;
        }
        image.color = color;
    }
}
