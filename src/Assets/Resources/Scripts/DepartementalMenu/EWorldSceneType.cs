// Valeurs de IWorldManager.SetMode(int) : 2 = été, 3 = hiver
public enum EWorldSceneType
{
    Todays = 2,
    Snows = 3
}
