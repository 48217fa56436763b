/*
 * Drives a 2D orthographic camera each frame. The scroll wheel zooms it within MinZoomIn and
 * MaxZoomOut, and edge scrolling and the WASD keys pan it. Its position is then clamped to bounds
 * that narrow as the view zooms out, and ScreenShotCamera copies the final size and position.
 * Nothing moves while the time scale is zero or while the OverlayPanelManager instance's object is
 * active.
 */
using UnityEngine;

public class CamControl2d : MonoBehaviour {

    public Camera ScreenShotCamera;
    public bool EnableScroll = true;
    public float MaxZoomOut = 20f;
    public float MinZoomIn = 5f;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if(Time.timeScale==0)
        {
            return;
        }

        if (OverlayPanelManager.instance.gameObject.activeSelf)
            return;

        // Key pan speed scales with the size read before this frame's zoom: at size 10 a held key
        // moves 0.3 units per frame.
        var orthoSpeed = 0.03f * GetComponent<Camera>().orthographicSize;
        var zoom = Input.GetAxis("Mouse ScrollWheel");
        // Zoom is proportional to the current size: a wheel value of 0.1 at size 10 subtracts
        // 0.1*10*2 = 2, giving 8.
        GetComponent<Camera>().orthographicSize -= zoom * GetComponent<Camera>().orthographicSize*2;
        if (GetComponent<Camera>().orthographicSize < MinZoomIn)
            GetComponent<Camera>().orthographicSize = MinZoomIn;
        if (GetComponent<Camera>().orthographicSize > MaxZoomOut)
            GetComponent<Camera>().orthographicSize = MaxZoomOut;

        if (EnableScroll)
        {
            if (Input.mousePosition.x < 1)
            {
                transform.position = new Vector3(transform.position.x - 0.1f, transform.position.y, transform.position.z);
            }
            // The right and top edges react within 10 pixels of the border, while the left and
            // bottom need the pointer under 1.
            if (Input.mousePosition.x > Screen.width - 10)
            {
                transform.position = new Vector3(transform.position.x + 0.1f, transform.position.y, transform.position.z);
            }
            if (Input.mousePosition.y < 1)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y - 0.1f, transform.position.z);
            }
            if (Input.mousePosition.y > Screen.height - 10)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
            }
        
        }

        // The bounds shrink as the view widens: at size 20 with MaxZoomOut 20, cMaxX is 27, and at
        // size 10 it is 41. Downward travel uses its own limit, cMinY.
        var cMaxX = Mathf.Lerp(55, 27, GetComponent<Camera>().orthographicSize / MaxZoomOut);
        var cMaxY = Mathf.Lerp(55, 35, GetComponent<Camera>().orthographicSize / MaxZoomOut);
        var cMinY = Mathf.Lerp(57, 43, GetComponent<Camera>().orthographicSize / MaxZoomOut);
        if (Input.GetKey(KeyCode.A))
        {
            // Keys move only while inside the bound, but one step can overshoot it, so the clamps
            // below pull the camera back.
            if (transform.position.x > -cMaxX)
            {
                transform.position = new Vector3(transform.position.x - orthoSpeed, transform.position.y, transform.position.z);
            }
        }

        if (Input.GetKey(KeyCode.D))
        {
            if (transform.position.x < cMaxX)
            {
                transform.position = new Vector3(transform.position.x + orthoSpeed, transform.position.y, transform.position.z);
            }
        }

        if (Input.GetKey(KeyCode.S))
        {
            
            if (transform.position.y > -cMinY)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y - orthoSpeed, transform.position.z);
            }
        }

        if (Input.GetKey(KeyCode.W))
        {
            if (transform.position.y < cMaxY)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y + orthoSpeed, transform.position.z);
            }
        }

        // Clamping comes after both edge and key movement, so neither of them can leave the
        // bounds.
        if (transform.position.x <= -cMaxX)
        {
            transform.position = new Vector3(-cMaxX, transform.position.y, transform.position.z);
        }
        if (transform.position.x >= cMaxX)
        {
            transform.position = new Vector3(cMaxX, transform.position.y, transform.position.z);
        }
        if (transform.position.y <= -cMinY)
        {
            transform.position = new Vector3(transform.position.x, -cMinY, transform.position.z);
        }
        if (transform.position.y >= cMaxY)
        {
            transform.position = new Vector3(transform.position.x, cMaxY, transform.position.z);
        }

        ScreenShotCamera.orthographicSize = GetComponent<Camera>().orthographicSize;
        ScreenShotCamera.transform.position = transform.position;
	}
}
