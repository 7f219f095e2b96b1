using UnityEngine;
using CnControls;
namespace ZalmeRa
{
	/// MouseLook rotates the transform based on the mouse delta.
	/// Minimum and Maximum values can be used to constrain the possible rotation
	
	/// To make an FPS style character:
	/// - Create a capsule.
	/// - Add the MouseLook script to the capsule.
	///   -> Set the mouse look to use LookX. (You want to only turn character but not tilt it)
	/// - Add FPSInputController script to the capsule
	///   -> A CharacterMotor and a CharacterController component will be automatically added.
		
	/// - Create a camera. Make the camera a child of the capsule. Reset it's transform.
	/// - Add a MouseLook script to the camera.
	///   -> Set the mouse look to use LookY. (You want the camera to tilt up and down like a head. The character already turns.)
	[AddComponentMenu("Camera-Control/Mouse Look")]
	public class MouseLook : MonoBehaviour
	{
		public enum RotationAxes { MouseXAndY = 0, MouseX = 1, MouseY = 2 }
		
		public RotationAxes axes = RotationAxes.MouseXAndY;

		public float sensitivityX = 15F;
		public float sensitivityY = 15F;
		
		public float minimumX = -360F;
		public float maximumX = 360F;
		
		public float minimumY = -60F;
		public float maximumY = 60F;
		
		float rotationY = 0F;
		
		void Start ()
		{
			// Make the rigid body not change rotation
			if (GetComponent<Rigidbody>())
				GetComponent<Rigidbody>().freezeRotation = true;
		}
		
		void Update ()
		{
			if (axes == RotationAxes.MouseXAndY)
			{
				// Yaw is read back from the current angles and is not clamped. Only pitch is kept
				// in rotationY and clamped.
				float rotationX = transform.localEulerAngles.y + CnInputManager.GetAxis("Mouse X") * sensitivityX;
				
				rotationY += CnInputManager.GetAxis("Mouse Y") * sensitivityY;
				rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
				
				// Pitch is negated so that moving the stick up looks up.
				transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
			}
			else if (axes == RotationAxes.MouseX)
			{
				// MouseX turns relative to the current rotation, with no limit.
				transform.Rotate(0, CnInputManager.GetAxis("Mouse X") * sensitivityX, 0);
			}
			else
			{
				rotationY += CnInputManager.GetAxis("Mouse Y") * sensitivityY;
				rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
				
				// The current yaw is kept so that only pitch changes here.
				transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
			}
		}
	}
}
