using UnityEngine;

public static class RendererExtensions
{
	/// <summary>
	/// True when the renderer's object lies inside the camera's view.
	/// </summary>
	public static bool IsVisibleFrom(this Renderer renderer, Camera camera)
	{
		Vector3 viewPos = camera.WorldToViewportPoint(renderer.transform.position);
		return viewPos.z > 0 && viewPos.x >= 0 && viewPos.x <= 1 && viewPos.y >= 0 && viewPos.y <= 1;
	}
}
