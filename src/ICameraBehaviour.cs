/// <summary>
/// One camera behaviour (idle sway, attack, dodge, damage, shake, special): moves the camera transforms each frame.
/// </summary>
public interface ICameraBehaviour
{
	void Update(CameraTransform localTransform, CameraTransform globalTransform);

	void StopBehaviour();
}
