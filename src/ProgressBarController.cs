/*
 * Shows a value as the horizontal scale of a UI image. Start applies the serialized value, and
 * SetValue stores a clamped copy and resizes the bar, e.g. 40 with a range of 0 to 100 gives a
 * scale of 0.4.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ProgressBarController : MonoBehaviour
{
    public Image image;

    public float minValue;
    public float maxValue;

    [SerializeField]
    private float value;

    void Start()
    {
        SetValue(value);
    }

    public void SetValue(float newValue)
    {
        if (image == null || image.rectTransform == null)
        {
            return;
        }
        
        value = Mathf.Clamp(newValue, minValue, maxValue);

        Vector3 scale = image.rectTransform.localScale;
        scale.x = newValue / maxValue - minValue;
        
        image.rectTransform.localScale = scale;
    }
}
