/*
 * Bans an online player for a set time from the console. The name given is matched as a prefix
 * against connected players, and only a single match is acted on. That player is sent a
 * KickPackage, disconnected, and recorded in the game manager's ban file with their save-file
 * name, IP address and the expiry from GetUnbanTime. When several players match, their names are
 * listed so the operator can type a longer prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BanCommand : ConsoleCommand {

    private GameManager gameManager;

    public BanCommand(GameConsole _console, GameManager _gm) : base(_console) {
        gameManager = _gm;
    }

    public override string[] GetCommands() {
        return new string[] { "ban", string.Empty };
    }

    public override void Execute(string[] _params) {
        if (_params.Length == 3) {
            string username = _params[0];
            double timeamount = Convert.ToDouble(_params[1]);
            string timeunit = _params[2];

            List<EntityPlayer> playersFound = new List<EntityPlayer>();
            foreach (EntityPlayer player in gameManager.World.Players.Values) {
                // Spaces are stripped and case is ignored on both sides, so "jo d" matches a
                // player named "John Doe".
                if (player.EntityName.Replace(" ", string.Empty).ToLower().StartsWith(username.Replace(" ", string.Empty).ToLower())) {
                    playersFound.Add(player);
                }
            }

            if (playersFound.Count == 0) {
                m_Console.Output("No players found starting with '" + username + "'");

            } else if (playersFound.Count == 1) {
                EntityPlayer player = playersFound[0];
                DateTime unbanTime = GetUnbanTime(timeamount, timeunit);

                m_Console.Output(string.Format("Banning Player {0}", username));
                SingletonMonoBehaviour<ConnectionManager>.Instance.SendToConnectedClients(player.entityId, 1, new KickPackage("Banned"));

                foreach (ClientInfo clientInfo in SingletonMonoBehaviour<ConnectionManager>.Instance.GetClients()) {
                    // Client entries are tied to the player by entity id. The IP is read before
                    // disconnecting, and a ban entry is written for each matching client.
                    if (player.entityId == SingletonMonoBehaviour<ConnectionManager>.Instance.GetEntityIdOfClient(clientInfo.clientId)) {
                        NetworkPlayer networkPlayer = clientInfo.networkPlayer;
                        SingletonMonoBehaviour<ConnectionManager>.Instance.DisconnectClient(clientInfo.clientId, false);
                        gameManager.banFile.Add(SingletonMonoBehaviour<Authenticator>.Instance.GetSaveFileName(player.EntityName), networkPlayer.ipAddress, unbanTime);
                    }
                }
            } else {
                m_Console.Output(string.Format("{0} players found starting with '{1}' please refine search:", playersFound.Count, username));
                for (int i = 0; i < playersFound.Count; i++) {
                    m_Console.Output(playersFound[i].EntityName);
                }
            }
        } else {
            m_Console.Output("Invalid syntax. " + GetHelp());
        }
    }

    /// <summary>
    /// Units are matched by prefix, so "hour" and "hours" both work, and an unrecognised unit
    /// leaves the time at now. Months and years truncate the amount, so 1.5 months adds one month.
    /// </summary>
    private static DateTime GetUnbanTime(double amount, string unit) {
        DateTime now = DateTime.Now;
        if (unit.ToLower().StartsWith("minute")) {
            now = now.AddMinutes(amount);
        } else if (unit.ToLower().StartsWith("hour")) {
            now = now.AddHours(amount);
        } else if (unit.ToLower().StartsWith("day")) {
            now = now.AddDays(amount);
        } else if (unit.ToLower().StartsWith("week")) {
            now = now.AddDays(amount * 7);
        } else if (unit.ToLower().StartsWith("month")) {
            now = now.AddMonths((int)amount);
        } else if (unit.ToLower().StartsWith("year")) {
            now = now.AddYears((int)amount);
        }
        return now;
    }

    public override String GetHelp() {
        return "Bans user for x timeframe. \"ban playername 1 hour\" timeframes allowed: minutes, hours, days, weeks, months, years";
    }
}
