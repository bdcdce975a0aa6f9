using System;

namespace Nova.SampleFrameWork.Common
{
    /// <summary>
    /// One instance per T, made when it is first asked for.
    /// </summary>
    public class NormalSingleton<T> where T : new()
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => new T());

        public static T Instance
        {
            get { return instance.Value; }
        }
    }

    /// <summary>
    /// Base of the services.
    /// </summary>
    public abstract class AbstractService<T>
    {
    }
}
