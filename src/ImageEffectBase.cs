using UnityEngine;

/// <summary>
/// Base for camera image effects; disables itself where the effect cannot run.
/// </summary>
[RequireComponent (typeof(Camera))]
[AddComponentMenu("")]
public class ImageEffectBase : MonoBehaviour {
	#region Variables
	public Shader shader;
	private Material m_Material;
	#endregion

	#region Properties
	protected Material material {
		get {
			// Material is created on first use and hidden from the scene so it neither saves nor
			// shows in the hierarchy.
			if (m_Material == null) {
				m_Material = new Material(shader);
				m_Material.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_Material;
		}
	}
	#endregion
	
	// Use this for initialization
	protected void Start () {
		// Disable if we don't support image effects
		if (!SystemInfo.supportsImageEffects) {
			enabled = false;
			return;
		}
		// Disable the image effect if the shader can't
		// run on the users graphics card
		if (!shader || !shader.isSupported)
			enabled = false;
	}

	protected void OnDisable() {
		if(m_Material) {
			// Destroyed immediately because a HideAndDontSave material is not cleaned up with the
			// scene; the getter rebuilds it if the effect is enabled again.
			DestroyImmediate(m_Material);
		}
	}
}
