// A plain stand-in written for this project for the InControl input library: only the
// InputControlType members the game names.
namespace InControl
{
	public enum InputControlType
	{
		Action1,
		Action2,
		Action3,
		Action4,
		Start,
	}
}
