// Modes passés à MapObject.SetMode(int)
public static class ObjectStatus
{
    public const int Idle = 0;
    public const int Selected = 1;
    public const int Hover = 2;
}
