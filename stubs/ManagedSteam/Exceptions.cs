// Stand-in for the Steam wrapper's start-up exceptions (ManagedSteam.Exceptions).
using System;

namespace ManagedSteam.Exceptions
{
	public class AlreadyLoadedException : Exception { public AlreadyLoadedException(string message) : base(message) { } }
	public class SteamInitializeFailedException : Exception { public SteamInitializeFailedException(string message) : base(message) { } }
	public class SteamInterfaceInitializeFailedException : Exception { public SteamInterfaceInitializeFailedException(string message) : base(message) { } }
}
