/*
 * Runs a text console over TCP that serves one client at a time, on a background thread that the
 * constructor starts. The thread accepts a client and sends a banner of server settings. It then
 * reads lines, filters each to printable characters and queues every non-empty line on the console
 * set through SetConsole. This goes on until the client types exit or Disconnect sets the stop
 * flag. The current client stream is a field shared by the listen thread, WriteToClient and
 * Disconnect, so writes go to whichever client is connected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public class NetTelnetServer {
    private TcpListener tcpListener;
    private NetworkStream networkStream;
    private Thread listenThread;
    private GameConsole console;
    /// <summary>
    /// Set by Disconnect and checked by both loops of the listen thread, before each accept and
    /// before each read.
    /// </summary>
    private bool exitListenThread;
    private string curLine = string.Empty;

    public NetTelnetServer(int _port) {
        this.tcpListener = new TcpListener(IPAddress.Any, _port);
        this.listenThread = ThreadMaster.Create("thread_TelnetListenThread", new ThreadStart(this.TelnetListenThread));
        this.listenThread.Start();
        Debug.Log("Started NetTelnetServer thread on " + _port);
    }

    public void SetConsole(GameConsole _console) {
        this.console = _console;
    }

    public void Disconnect() {
        // Stopping the listener and closing the stream unblocks a waiting accept or read so the
        // thread can see the flag; the sleep gives it time to exit.
        this.exitListenThread = true;
        if (this.tcpListener != null) {
            this.tcpListener.Stop();
        }
        if (this.networkStream != null) {
            this.networkStream.Close();
        }
        Thread.Sleep(100);
    }

    private void TelnetListenThread()
    {
        Debug.Log("Started thread_TelnetListenThread()");
        this.tcpListener.Start();
        while (!this.exitListenThread) {
            Thread.Sleep(10);
            try {
                // Blocks until a client connects; after the inner loop ends, the stream is closed
                // and the outer loop waits for the next client.
                TcpClient tcpClient = this.tcpListener.AcceptTcpClient();
                this.networkStream = tcpClient.GetStream();
                StreamReader reader = new StreamReader(this.networkStream);
                this.WriteToClient("*** Connected with 7DTD server.");
                this.WriteToClient("*** Server version: " + "Alpha 5");
                this.WriteToClient(string.Empty);
                this.WriteToClient("Server IP:   " + ((GamePrefs.GetString(EnumGamePrefs.ServerIP) != null && !GamePrefs.GetString(EnumGamePrefs.ServerIP).IsEmpty<char>()) ? GamePrefs.GetString(EnumGamePrefs.ServerIP) : "Any"));
                this.WriteToClient("Server port: " + GamePrefs.GetInt(EnumGamePrefs.ServerPort));
                this.WriteToClient("Max players: " + GamePrefs.GetInt(EnumGamePrefs.ServerMaxPlayerCount));
                this.WriteToClient("Game mode:   " + GamePrefs.GetString(EnumGamePrefs.GameMode));
                this.WriteToClient("World:       " + GamePrefs.GetString(EnumGamePrefs.GameWorld));
                this.WriteToClient("Game name:   " + GamePrefs.GetString(EnumGamePrefs.GameName));
                this.WriteToClient("Difficulty:  " + GamePrefs.GetInt(EnumGamePrefs.GameDifficulty));
                this.WriteToClient(string.Empty);
                this.WriteToClient("Press 'help' to get a list of all commands. Press 'exit' to end session.");
                this.WriteToClient(string.Empty);
                while (!this.exitListenThread) {
                    this.curLine = reader.ReadLine();
                    string line = string.Empty;
                    // Keeps printable ASCII from space to tilde except the single quote; a
                    // backspace, being below space, is not kept and deletes the last kept
                    // character, so a, b, backspace, c becomes "ac".
                    for (int i = 0; i < this.curLine.Length; i++) {
                        if (this.curLine[i] == '\b' || this.curLine[i] == '~') {
                            if (line.Length > 0) {
                                line = line.Substring(0, line.Length - 1);
                            }
                        }
                        if (this.curLine[i] >= ' ' && this.curLine[i] != '\'' && this.curLine[i] <= '~') {
                            line = line + this.curLine[i];
                        }
                    }
                    line = line.Trim();
                    if (line.Equals("exit")) {
                        break;
                    }
                    // Only non-empty lines reach the console queue; typing exit ends this client's
                    // session but the server keeps listening.
                    if (!line.IsEmpty<char>()) {
                        this.console.QueueCommandLine(line);
                        this.curLine = string.Empty;
                    }
                    Thread.Sleep(50);
                }
                if (this.networkStream != null) {
                    this.networkStream.Close();
                    this.networkStream = null;
                }
            } catch (Exception e) {
                Debug.Log("Error in telnetListenThread: " + e.Message);
                Debug.Log("Stack Trace: " + e.StackTrace);
            }
            if (this.networkStream != null) {
                this.networkStream.Close();
                this.networkStream = null;
            }
        }
        Debug.Log("Exited thread_TelnetListenThread()");
        ThreadMaster.Remove(Thread.CurrentThread.Name);
    }

    /// <summary>
    /// Writes each character as one byte, so only characters below 256 come through unchanged, then
    /// ends the line with CR LF; does nothing while no client is connected.
    /// </summary>
    public void WriteToClient(string _line) {
        if (this.networkStream != null) {
            for (int i = 0; i < _line.Length; i++) {
                this.networkStream.WriteByte((byte)_line[i]);
            }
            this.networkStream.WriteByte(13);
            this.networkStream.WriteByte(10);
        }
    }
}
