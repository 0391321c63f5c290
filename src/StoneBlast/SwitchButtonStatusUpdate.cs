namespace StoneBlast
{
    /// <summary>
    /// Raised by StoneBlastSwitchButton when its state flips.
    /// </summary>
    public delegate void SwitchButtonStatusUpdate(bool isOn);
}
