namespace Lorvezo.Microbiomes
{
  public interface IOutOfOrder
  {
    /// <returns><c>true</c> if this instance is out of order; otherwise, <c>false</c>.</returns>
    bool IsOutOfOrder();
  }
}
