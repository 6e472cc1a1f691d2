/*
 * Process-wide values that AppBootstrapper.Initialize sets and pages read.
 */
using SimpleInjector;

namespace Tricycle.Models
{
    public static class AppState
    {
        public static Container IocContainer { get; set; }
        public static string DefaultDestinationDirectory { get; set; }
    }
}
