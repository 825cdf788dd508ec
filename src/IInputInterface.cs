/// <summary>
/// Lets the HUD tell the input layer that a pressed input has been dealt with, so it is not sent again.
/// </summary>
public interface IInputInterface
{
	void handledInput(InputController.PossibleInputs input);
}
