/// <summary>
/// Empty interface: implementing types gain no members, only this type.
/// </summary>
public interface IPreloaderModel
{
}
