namespace ProtocalLibComomon
{
    /// <summary>
    /// The outcome of a send; the code compares results with 0 for success.
    /// </summary>
    public enum PackageResult
    {
        Success = 0,
        General,
        ParameterException,
        ComDisConnected,
        DataException,
        UnCertainty,
        Exception
    }

    /// <summary>
    /// A package that the link to the card can send.
    /// </summary>
    public interface IPackage
    {
    }
}
