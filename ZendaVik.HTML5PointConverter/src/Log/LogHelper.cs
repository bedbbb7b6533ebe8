using log4net;

namespace ZendaVik.Log
{
    /// <summary>
    /// Named log4net logger. Nothing is configured here: logging stays off unless the host
    /// configures log4net.
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// Creates the logger of the given name.
        /// </summary>
        /// <param name="name">Logger name, usually the declaring type's full name.</param>
        public LogHelper(string name)
        {
            Logger = LogManager.GetLogger(typeof(LogHelper).Assembly, name);
        }

        /// <summary>
        /// The logger.
        /// </summary>
        public ILog Logger { get; private set; }
    }
}
