/*
 * Chooses a logger from its argument count: none gives an event log logger with the default
 * source, one uses that argument as the source, and more returns null.
 */
namespace BraviDor.Logging
{
    public class LoggingFactory
    {
        public static ILogger GetLoggingStrategy(params string[] args)
        {
            ILogger result = null;

            switch (args.Length)
            {
                case 0:
                    result = new EventLogLogger();
                    break;
                case 1:
                    result = new EventLogLogger(args[0]);
                    break;
                default:
                    break;
            }

            return result;
        }
    }
}
