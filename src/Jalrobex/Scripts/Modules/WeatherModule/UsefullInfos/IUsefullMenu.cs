/// <summary>
/// Menu initialised with the UsefullInfoModule it belongs to.
/// </summary>
public interface IUsefullMenu
{
    void Init(UsefullInfoModule pModule);
}
