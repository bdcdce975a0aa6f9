namespace Singleton
{
    /// <summary>
    /// The same singleton as Nova.SampleFrameWork.Common.NormalSingleton, under the name some
    /// callers use.
    /// </summary>
    public class NormalSingleton<T> : Nova.SampleFrameWork.Common.NormalSingleton<T> where T : new()
    {
    }
}
