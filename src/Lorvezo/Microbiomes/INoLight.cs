namespace Lorvezo.Microbiomes
{
  /// <summary>
  /// Despite the interface name, HasLight returns true when light is present.
  /// </summary>
  public interface INoLight
  {
    /// <returns><c>true</c> if this instance has light; otherwise, <c>false</c>.</returns>
    bool HasLight();
  }
}
