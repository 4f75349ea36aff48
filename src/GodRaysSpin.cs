/*
 * Turns the image at 30 degrees per second while its alpha drops by a third per second, so a fully
 * opaque start fades out in three seconds and then stays at zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class GodRaysSpin : MonoBehaviour 
{
    public Image sprite;
    private float _spin = 0;
    private Color color = Color.white;

    void Start()
    {
        sprite = GetComponent<Image>();
        color = sprite.color;
    }

	void Update () 
    {
        gameObject.transform.eulerAngles = new Vector3(0, 0, _spin += Time.deltaTime * 30f);
        color.a -= Time.deltaTime / 3;
        if(color.a<0)
        {
            color.a = 0;
        }
        sprite.color = color;
	}
}
