using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spins at 30 degrees a second and fades from its starting alpha to zero at one third per second.
/// </summary>
public class GodRaysSpin : MonoBehaviour 
{
    public Image sprite;
    private float _spin = 0;
    private Color alpha = Color.white;

    void Start()
    {
        sprite = GetComponent<Image>();
        alpha = sprite.color;
    }

	void Update () 
    {
        gameObject.transform.eulerAngles = new Vector3(0, 0, _spin += Time.deltaTime * 30f);
        // A fully opaque image is gone after three seconds; alpha is clamped at zero.
        alpha.a -= Time.deltaTime / 3;
        if(alpha.a<0)
        {
            alpha.a = 0;
        }
        sprite.color = alpha;
	}
}
