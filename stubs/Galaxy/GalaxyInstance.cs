// Stand-in for the GOG Galaxy SDK's GalaxyInstance: the service is never initialised here, so every interface getter throws GalaxyInstance.Error as the SDK does before initialisation.
using System;

namespace Galaxy.Api
{
    public class GalaxyInstance
    {
        /// <summary>
        /// The SDK's exception for a failed call.
        /// </summary>
        public class Error : Exception
        {
            public Error(string message) : base(message)
            {
            }
        }

        public static IStats Stats()
        {
            throw NotInitialized("Stats");
        }

        public static IApps Apps()
        {
            throw NotInitialized("Apps");
        }

        public static IUser User()
        {
            throw NotInitialized("User");
        }

        private static Error NotInitialized(string what)
        {
            return new Error("Galaxy is not initialized: " + what + "() is not available");
        }
    }
}
