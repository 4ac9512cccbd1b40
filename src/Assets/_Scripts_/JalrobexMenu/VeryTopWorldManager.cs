public class VeryTopWorldManager
{
    // Valeurs de IWorldManager.SetMode(int) : 2 = été, 3 = hiver
    public enum WorldMode3D
    {
        SUMMER = 2,
        WINTER = 3
    }
}
