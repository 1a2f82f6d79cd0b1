using System;
using System.IO;

namespace Talrotro.FunctionBuilder.Common.IO
{
    /// <summary>
    /// Turns a configured path into a full path.
    /// </summary>
    public class BlpApiPathConverter
    {
        public static BlpApiPathConverter SharedInstance { get; } = new BlpApiPathConverter();

        /// <summary>
        /// Expands environment variables; a relative path is taken from the application's base directory.
        /// </summary>
        public string ConvertPath(string path)
        {
            path = Environment.ExpandEnvironmentVariables(path);
            return Path.IsPathRooted(path) ? path : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }
    }
}
