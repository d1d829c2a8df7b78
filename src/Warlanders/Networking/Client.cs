/*
 * Gives the rest of the game static access to three components on the same GameObject: the HTTP
 * command client, the socket client and the connection status. Awake stores them in static fields,
 * and every static method forwards to one of them, so these calls only work between Awake and
 * dispose. A change of status to disconected comes back through onGameClientStatusChanged, which
 * closes the socket and clears the HTTP client. Socket emits are sent only while the socket is
 * connected. When the data-carrying overload finds the socket down, it forces the disconnected
 * state unless the application will reload on unpause.
 */
using GarnoVik.Cmd.Common;
using GarnoVik.Replay;
using SocketIO;
using System;
using UnityEngine;
namespace Warlanders.Networking
{
    public class Client : MonoBehaviour
    {
        /// <summary>
        /// These fields are static, so the Awake of the most recently woken instance decides which
        /// components every static call uses.
        /// </summary>
        private static GameClient client;
        private static GameClientSocket socketClient;
        private static GameClientStatus clientStatus;

        void Awake()
        {
            client = GetComponent<GameClient>();

            socketClient = GetComponent<GameClientSocket>();
         
            clientStatus = GetComponent<GameClientStatus>();
            // This subscription is how a switch to the disconected state, including one made by
            // disconnect() below, reaches socket teardown and client clearing.
            clientStatus.OnGameClientStatusChanged += onGameClientStatusChanged;
        }
        /// <summary>
        /// These getters return null before Awake has run and after dispose.
        /// </summary>
        public static GameClient GameClient { get { return client; } }
        public static GameClientSocket Socket { get { return socketClient; } }
        public static GameClientStatus NetworkStatus { get { return clientStatus; } }

        public static ClientAction signUp(Action<ClientAction> onCmdComplete)
        {
            // Forwards to the client method as it is named there, singUp.
            return client.singUp(onCmdComplete);
        }

        public static bool hasCredentials()
        {
            return client.hasCredentials();
        }

        public static ClientAction login(System.Action<ClientAction> onCmdComplete)
        {
            return client.login(onCmdComplete);
        }

        public static ClientAction requestCredentials(Action<ClientAction> onCmdComplete)
        {
            return client.requestCredentials(onCmdComplete);
        }

        public static ClientAction putCredentials(Action<ClientAction> onCmdComplete)
        {
            return client.putCredentials(onCmdComplete);
        }

        public static bool hasSessionID()
        {
            return client.hasSessionId();
        }
        public static ClientAction getServerStatus(System.Action<ClientAction> onCmdComplete)
        {
            return client.getServerStatus(onCmdComplete);
        }
        public static ClientAction getDomain(System.Action<ClientAction> onCmdComplete)
        {
            // Goes through the GameClient property, which returns the same static client field as
            // the other forwards.
            return GameClient.getDomain(onCmdComplete);
        }
        public static ClientAction downloadBigMapTmpl(System.Action<ClientAction> onCmdComplete)
        {
            return GameClient.downloadBigMapTmpl(onCmdComplete);
        }
        public static ClientAction sendCmd(CMD cmd, params string[] args)
        {
            return client.sendCmd(cmd, args);
        }
        public static ClientAction sendCmd(CMD cmd, System.Action<ClientAction> onCmdComplete, params string[] args)
        {
            return client.sendCmd(cmd, onCmdComplete, args);
        }
        /// <summary>
        /// objCheck is passed through untouched to the client's sendCmd overload that takes it.
        /// </summary>
        public static ClientAction sendCmd(CMD cmd, object objCheck, params string[] args)
        {
            return client.sendCmd(cmd, objCheck, args);
        }
        public static ClientAction sendCmd(CMD cmd, object objCheck, System.Action<ClientAction> onCmdComplete, params string[] args)
        {
            return client.sendCmd(cmd, objCheck, onCmdComplete, args);
        }

        public static void emitCmd(CMD cmd, string jsonData)
        {
            // The enum member name from ToString is used as the socket event name.
            emitCmd(cmd.ToString(), jsonData);
        }

        public static void emitCmd(string cmd, string jsonData)
        {
            // Emits only while connected. Otherwise it calls disconnect, which changes state and
            // so tears down the socket and clears the client, unless the application reports that
            // it will reload on unpause.
            if (socketClient.IsConnected)
            {
                socketClient.Emit(cmd, jsonData);
            }
            else if (!SingletonMono<GameApplication>.Instance.willReloadOnUnpause())
            {
                disconnect();
            }
        }

        public static void emitCmd(CMD cmd)
        {
            emitCmd(cmd.ToString());
        }

        /// <summary>
        /// Unlike the overload with data, this one drops the emit silently when disconnected and
        /// does not change state.
        /// </summary>
        public static void emitCmd(string cmd)
        {
            if (socketClient.IsConnected)
            {
                socketClient.Emit(cmd);
            }
        }
        
        public static void emitCmd(CMD cmd, string jsonData,
                System.Action<JSONObject> action)
        {
            // This logs on every call, before the connection check.
            Debug.Log("BECAREFULL, callback action doesnt work!");
            if (socketClient.IsConnected)
            {
                socketClient.Emit(cmd.ToString(), jsonData, action);
            }
        }
        
        public static void turnBigMapMovesNotificationsOn(bool on)
        {
            socketClient.turnBigMapMovesNotificationsOn(on);
        }

        public static void turnBigMapNodeNotificationsOn(bool on)
        {
            socketClient.turnBigMapNodeNotificationsOn(on);
        }

        public static void turnServerNotificationsOn(bool on)
        {
            socketClient.turnServerNotificationsOn(on);
        }


        public static void connectSocketClient()
        {
            socketClient.connectSocket();
        }
        public static void disconnectSocketClient()
        {
            socketClient.disconnectSocket();
        }
        public static void disconnect()
        {
            // Only the state is set here. The actual socket shutdown and client clearing happen in
            // onGameClientStatusChanged when the status component raises its change event.
            NetworkStatus.setState(GameClientStatus.State.disconected);
        }
        public static void setWaitForDisconnect(bool waitF)
        {
            NetworkStatus.setWaitForDisconnect(waitF);
        }
        public static float getLatencyAvg()
        {
            return client.getLatencyAvgMS();
        }
        public static void registerOnSocketStateChanded(System.Action<bool> socketStateChanged)
        {
            socketClient.OnSocketConnectStateChanged += socketStateChanged;
        }
        public static void unRegisterOnSocketStateChanded(System.Action<bool> socketStateChanged)
        {
            socketClient.OnSocketConnectStateChanged -= socketStateChanged;
        }
        public static SocketIOEventHandlers getGameUpates()
        {
            return socketClient.getGameUpdate();
        }
        public static void prepareForReload()
        {
            NetworkStatus.prepareForReload();
        }
        /// <summary>
        /// Only the disconected state is handled, and every other state is ignored.
        /// </summary>
        private void onGameClientStatusChanged(GameClientStatus.State state)
        {
            switch(state)
            {
                case GameClientStatus.State.disconected:
                    socketClient.disconnectSocket();
                    client.clear();
                    break;

            }
        }
        public static void dispose()
        {
            // After this, any static forward dereferences null and throws NullReferenceException
            // until an Awake runs again.
            client = null;
            socketClient = null;
            clientStatus = null;
        }
    }
}
