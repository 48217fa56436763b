// Stand-in for the Unity engine: Camera (orthographic or perspective view) and Screen (1920x1080).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;

		/// <summary>The first enabled camera tagged MainCamera on an active scene object.</summary>
		public static Camera main
		{
			get
			{
				foreach (Object o in Engine.FindObjects(typeof(Camera), false))
				{
					Camera c = (Camera)o;
					if (c.enabledValue && c.go.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public bool orthographic;
		public float fieldOfView = 60f;

		/// <summary>Half the view's width and height at distance z in front of the camera.</summary>
		Vector2 HalfView(float z)
		{
			float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
			return new Vector2(h * aspect, h);
		}

		/// <summary>Screen pixels to world: x, y across the view, z the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfView(position.z);
			Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * half.x, (position.y / Screen.height * 2f - 1f) * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfView(local.z);
			return new Vector3((local.x / half.x + 1f) / 2f * Screen.width, (local.y / half.y + 1f) / 2f * Screen.height, local.z);
		}

		/// <summary>A ray from the near plane at the screen point, away from the camera.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}

		internal override string HostDescribe()
		{
			return "Camera size=" + orthographicSize + " enabled=" + enabled;
		}
	}
}
