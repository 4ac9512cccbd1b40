/// <summary>
/// Lets a weather menu be initialised with a given WeatherModule through Init.
/// </summary>
public interface IWeatherMenu
{
    void Init(WeatherModule pModule);
}
