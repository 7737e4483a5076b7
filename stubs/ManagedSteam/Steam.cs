// Stand-in for the Steam wrapper's client (ManagedSteam.Steam): signs the local player in under the name it is given, keeps everything in this process.
using System;
using System.Collections.Generic;
using ManagedSteam.CallbackStructures;
using ManagedSteam.Exceptions;
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public delegate void ResultEvent<T>(T value, bool ioFailure);
	public delegate void CallbackEvent<T>(T value);

	// Callbacks wait here until the game pumps them with Steam.Update or ServicesGameServer.Update.
	static class Callbacks
	{
		static readonly Queue<Action> pending = new Queue<Action>();
		internal static void Post(Action a) { pending.Enqueue(a); }
		internal static void Run(Action<Exception> onError)
		{
			for (int n = pending.Count; n > 0 && pending.Count > 0; n--)
			{
				Action a = pending.Dequeue();
				try { a(); }
				catch (Exception e) { if (onError == null) throw; onError(e); }
			}
		}
	}

	public sealed class Steam
	{
		public static Steam Instance { get; private set; }
		public event Action<Exception> ExceptionThrown;
		public Friends Friends { get; private set; }
		public User User { get; private set; }
		public IMatchmaking Matchmaking { get; private set; }
		public MatchmakingServers MatchmakingServers { get; private set; }

		public static Steam Initialize()
		{
			if (Instance != null) throw new AlreadyLoadedException("Steam is already initialized.");
			Steam s = new Steam();
			s.Friends = new Friends();
			s.User = new User(s.Friends);
			s.Matchmaking = new Matchmaking(s.User);
			s.MatchmakingServers = new MatchmakingServers();
			return Instance = s;
		}

		public void Update() { Callbacks.Run(ExceptionThrown); }

		public void Shutdown()
		{
			((Matchmaking)Matchmaking).LeaveAll();
			if (Instance == this) Instance = null;
		}

		public void ReleaseManagedResources() { Shutdown(); }
	}

	public sealed class Friends
	{
		string personaName = Environment.UserName;
		public event CallbackEvent<GameLobbyJoinRequested> GameLobbyJoinRequested;
		public event CallbackEvent<GameServerChangeRequested> GameServerChangeRequested;
		public string GetPersonaName() { return personaName; }
		// The account signed in is the one of this name (the game's player name setting).
		public void SetPersonaName(string name) { personaName = name ?? string.Empty; }
	}

	public sealed class User
	{
		readonly Friends friends;
		internal User(Friends friends) { this.friends = friends; }
		public SteamID AdvertisedServer { get; private set; }
		public bool LoggedOn() { return true; }

		// An individual account whose number is a stable hash of the signed-in name.
		public SteamID GetSteamID()
		{
			uint h = 2166136261;
			foreach (char c in friends.GetPersonaName()) h = (h ^ c) * 16777619;
			return new SteamID(1, 1, h);
		}

		public void AdvertiseGame(SteamID server, uint ip, ushort port) { AdvertisedServer = server; }
	}
}
