using UnityEngine;

/// <summary>
/// A lot of hacking in place to get around sample rate failure of convolver when clips are runtime imported.
/// Use a hidden gameObject to do its magic
/// </summary>
namespace RealSpace3D {
	public class RealSpace3D_ConvolverHelper : MonoBehaviour {
		private RealSpace3D_AudioSource theAS;
		private bool bDoOnce = true;

		/// <summary>
		/// OnDrawGizmos runs only in the editor while gizmos are drawn, so this setup never happens
		/// in a built player.
		/// </summary>
		void OnDrawGizmos() {
			// The flag keeps the setup to the first gizmo pass; later redraws skip it.
			if (bDoOnce) {
				this.hideFlags = HideFlags.HideInInspector;
				// Assumes a RealSpace3D_AudioSource on the same GameObject; without one the next
				// line throws.
				theAS = base.gameObject.GetComponent <RealSpace3D_AudioSource>();
				theAS.rs3d_SetCombineAmbisonicsType_ToOutput ();
				theAS.hideFlags = HideFlags.HideInInspector;
				bDoOnce = false;
			}
		}

	}
}
