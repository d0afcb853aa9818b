using UnityEngine;
using LanteTra.UI;

namespace LanteTra.Tools.Unity
{
	/// <summary>
	/// Planar reflection (wet asphalt, glossy floors): a second camera mirrors the view camera in a
	/// plane each frame and renders the chosen layers into mipLevels[0]; each further level is the
	/// previous one halved (the blurrier reflections). Materials read mipLevels[0] as
	/// "_FlatMirrorReflect".
	/// </summary>
	public class FlatMirror : IUpdatableObject
	{
		public readonly RenderTexture[] mipLevels;

		readonly int blurIterations;
		readonly GameObject goCamera;
		readonly Camera mirrorCamera;
		Camera3D viewCamera;
		Plane plane = new Plane(Vector3.up, 0f);
		bool removed;

		/// <param name="downScale">the first level is the screen size divided by 2^downScale</param>
		/// <param name="levels">how many levels, each half the previous</param>
		/// <param name="blurIterations">blur passes from one level to the next</param>
		public FlatMirror(int downScale, int levels, int blurIterations = 0)
		{
			this.blurIterations = blurIterations;
			levels = Mathf.Max(1, levels);
			mipLevels = new RenderTexture[levels];
			int w = Mathf.Max(1, UnityEngine.Screen.width >> downScale);
			int h = Mathf.Max(1, UnityEngine.Screen.height >> downScale);
			for (int i = 0; i < levels; i++)
			{
				mipLevels[i] = new RenderTexture(Mathf.Max(1, w >> i), Mathf.Max(1, h >> i), i == 0 ? 16 : 0);
				mipLevels[i].name = "FlatMirror." + i;
			}

			goCamera = new GameObject("FlatMirror");
			mirrorCamera = goCamera.AddComponent<Camera>();
			mirrorCamera.targetTexture = mipLevels[0];
			mirrorCamera.enabled = false;

			LanteTra.Application.RegisterUpdatableObject(this);
		}

		/// <summary>The camera whose view is mirrored; the mirror renders while it has one.</summary>
		public FlatMirror SetViewCamera(Camera3D camera)
		{
			viewCamera = camera;
			mirrorCamera.enabled = camera != null;
			Sync();
			return this;
		}

		/// <summary>Only these layers appear in the reflection.</summary>
		public FlatMirror SetLayerMask(int mask)
		{
			mirrorCamera.cullingMask = mask;
			return this;
		}

		public FlatMirror SetMirrorPlane(Plane mirrorPlane)
		{
			plane = mirrorPlane;
			Sync();
			return this;
		}

		public void BeforeUpdate(float deltaTime)
		{
		}

		public void AfterUpdate(float deltaTime)
		{
			Sync();
		}

		/// <summary>Puts the mirror camera at the view camera's mirror image.</summary>
		void Sync()
		{
			if (removed || viewCamera == null || viewCamera.removed) return;

			Vector3 n = plane.normal;
			Vector3 p = viewCamera.position;
			Vector3 mirroredPos = p - 2f * plane.GetDistanceToPoint(p) * n;
			Vector3 f = viewCamera.forward;
			Vector3 u = viewCamera.up;
			Vector3 mirroredForward = f - 2f * Vector3.Dot(f, n) * n;
			Vector3 mirroredUp = u - 2f * Vector3.Dot(u, n) * n;

			goCamera.transform.position = mirroredPos;
			goCamera.transform.rotation = Quaternion.LookRotation(mirroredForward, mirroredUp);
			mirrorCamera.fieldOfView = viewCamera.unityCamera.fieldOfView;
			mirrorCamera.nearClipPlane = viewCamera.unityCamera.nearClipPlane;
			mirrorCamera.farClipPlane = viewCamera.unityCamera.farClipPlane;

			// The smaller levels are the first one scaled down (each copy halves the size; the
			// blur passes repeat the copy).
			for (int i = 1; i < mipLevels.Length; i++)
				for (int b = 0; b <= blurIterations; b++)
					Graphics.Blit(mipLevels[i - 1], mipLevels[i]);
		}

		public void Remove()
		{
			if (removed) return;
			removed = true;
			LanteTra.Application.RemoveUpdatableObject(this);
			Object.Destroy(goCamera);
			for (int i = 0; i < mipLevels.Length; i++)
				Object.Destroy(mipLevels[i]);
		}
	}
}
