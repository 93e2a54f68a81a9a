/*
 * Each late update projects the two corner transforms through the source camera and sets this
 * camera's viewport rect and orthographic size from them, so it tracks that screen region.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;
	private Camera mCam;

	private void Start()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null)
		{
			sourceCamera = Camera.main;
		}
	}

	private void LateUpdate()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 topLeftPoint = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 bottomRightPoint = sourceCamera.WorldToScreenPoint(bottomRight.position);
			// Screen y grows upward, so the rect starts at the bottom-right corner's y; for
			// example, on a 1000-wide screen, x of 200 and 600 give x 0.2 and width 0.4.
			Rect rect = new Rect(topLeftPoint.x / Screen.width, bottomRightPoint.y / Screen.height, (bottomRightPoint.x - topLeftPoint.x) / Screen.width, (topLeftPoint.y - bottomRightPoint.y) / Screen.height);
			// For example, a height of 0.5 with fullSize 1 gives size 0.5.
			float size = fullSize * rect.height;
			if (rect != mCam.rect)
			{
				mCam.rect = rect;
			}
			if (mCam.orthographicSize != size)
			{
				mCam.orthographicSize = size;
			}
		}
	}
}
