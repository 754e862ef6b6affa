/// <summary>
/// Follows one button's presses. Press is fed the button state every frame and is true on the
/// frame a press starts; InvalidPress spoils the press under way, so its release is no click.
/// </summary>
public class PressTracker
{
    public bool isPressed { get; private set; }

    public bool isValid { get; private set; }

    public bool Press(bool down)
    {
        if (down && !isPressed)
        {
            isPressed = true;
            isValid = true;
            return true;
        }
        if (!down)
        {
            isPressed = false;
        }
        return false;
    }

    public void InvalidPress()
    {
        isValid = false;
    }
}
