/// <summary>
/// A 0..1 progress factor for camera moves: Reset starts it, each Current call advances it one step.
/// </summary>
public interface Interpolation
{
	void Reset();

	float Current();
}
