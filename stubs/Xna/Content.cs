// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Content): there is no content pipeline, so no asset loads.
using System;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
    }

    public class ContentManager : IDisposable
    {
        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, string.Empty) { }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; private set; }
        public string RootDirectory { get; set; }

        /// <summary>
        /// Load always throws ContentLoadException here, while XNA's ContentManager reads the
        /// compiled asset under RootDirectory and caches it.
        /// </summary>
        public virtual T Load<T>(string assetName)
        {
            throw new ContentLoadException(string.Format("Error loading \"{0}\": no content pipeline.", assetName));
        }

        public virtual void Unload() { }
        public void Dispose() { }
    }
}
