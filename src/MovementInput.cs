/// <summary>
/// One frame of the player's controls: walking, looking and the camera.
/// </summary>
public class MovementInput
{
	public float moveForward;

	public float moveStrafe;

	public bool running;

	public bool jump;

	public bool down;

	public float rotationX;

	public float rotationY;

	public float cameraRotationX;

	public float cameraRotationY;

	public bool bAltCameraMove;

	public bool bDetachedCameraMove;

	public float cameraDefaultDistanceAdd;

	public void Clear()
	{
		moveForward = moveStrafe = rotationX = rotationY = cameraRotationX = cameraRotationY = 0f;
		running = jump = down = false;
	}
}
