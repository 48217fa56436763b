/*
 * Each frame the scroll wheel zooms the main camera, with its orthographic size kept at 1 or more.
 * Pushing the mouse to a screen edge moves camTarget, so panning shifts that transform rather than
 * the camera itself.
 */
using UnityEngine;

public class CamControl : MonoBehaviour {

    public Transform camTarget;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        float zoom = Input.GetAxis("Mouse ScrollWheel");
        Camera.main.orthographicSize = Mathf.Max(1f, Camera.main.orthographicSize - zoom);
        // Left and right edge steps also move y by 0.04, in the opposite direction to x, so
        // sideways pans run on a slant.
        if (Input.mousePosition.x < 1)
        {
            camTarget.position = new Vector3(camTarget.position.x - 0.1f, camTarget.position.y + 0.04f, camTarget.position.z);
        }
        if (Input.mousePosition.x > Screen.width)
        {
            camTarget.position = new Vector3(camTarget.position.x + 0.1f, camTarget.position.y - 0.04f, camTarget.position.z);
        }
        if (Input.mousePosition.y < 1)
        {
            camTarget.position = new Vector3(camTarget.position.x, camTarget.position.y - 0.1f, camTarget.position.z);
        }
        if (Input.mousePosition.y > Screen.height)
        {
            camTarget.position = new Vector3(camTarget.position.x, camTarget.position.y + 0.1f, camTarget.position.z);
        }
	}
}
