/*
 * Wraps the Socket.IO component used for live game traffic. connectSocket sets the socket URL,
 * registers lifecycle handlers and connects. The server's "authenticate" request is then answered
 * with the HTTP client's headers, and an "authenticated" reply marks the socket opened and
 * notifies subscribers. Game-update commands go to one shared SocketIOEventHandlers instance and
 * are switched on and off in groups by the turn...NotificationsOn methods. A disconnect, whether
 * raised by the socket or started through disconnectSocket, clears the opened flag.
 */
using System;

using Facebook.Unity;

using SocketIO;


using Warlanders.Networking;


using UnityEngine;
using UnityEngine.UI;


using UnityEngine.Purchasing;

using SimpleJSON;

using GarnoVik;
using GarnoVik.Loading;
using UnityEngine.CrashLog;
using C5;


namespace Warlanders.Networking
{
    public class GameClientSocket : SocketIOComponent
    {
        /// <summary>
        /// Raised with true once per session when authentication succeeds, and with false on every
        /// disconnect event; OnDestroy clears it so no subscriber outlives the component.
        /// </summary>
        public event Action<bool> OnSocketConnectStateChanged;

        /// <summary>
        /// Set by the first "authenticated" event and reset on disconnect or disconnectSocket, so
        /// repeated authentication replies raise the connect notification only once.
        /// </summary>
        private bool opened = false;
        /// <summary>
        /// One handler object serves every game-update subscription; Off matches the delegates
        /// passed to On because each method group names the same target and method.
        /// </summary>
        private SocketIOEventHandlers gameUpdate = new SocketIOEventHandlers();

        public void connectSocket()
        {
            this.url = URL.SOCKET;
            init();

            // Handlers are registered before Connect so no early connect or authenticate event
            // arrives unhandled.
            On("connect", this.connectEvent);
            On("disconnect", this.disconnectEvent);
            On("authenticated", this.authenticatedEvent);
            // The server asks for credentials with "authenticate"; authenticateEvent replies, and
            // "authenticated" then completes the handshake.
            On("authenticate", this.authenticateEvent);
            On("error", this.onErrorEvent);
            On("close", this.closeEvent);

            Connect();
        }

        private void connectEvent(SocketIOEvent e)
        {
            // disconnectEvent removes this subscription again, pairing each connect with its
            // disconnect.
            SingletonMono<GameApplication>.Instance.OnAppPauseEvent += handleOnAppPauseEvent;
        }

        public void turnBigMapMovesNotificationsOn(bool on)
        {
            if (on)
            {
                // Seven move-related commands are toggled together; the off branch lists the same
                // command and handler pairs so each On has a matching Off.
                On(CMD.CreateMove.CMDToString(), gameUpdate.CreateMove);
                On(CMD.RecallMove.CMDToString(), gameUpdate.RecallMove);
                On(CMD.CancelMove.CMDToString(), gameUpdate.CancelMove);
                On(CMD.FinishNowMove.CMDToString(), gameUpdate.FinishNowMove);
                On(CMD.BoostMove.CMDToString(), gameUpdate.BoostMove);
                On(CMD.AllMoves.CMDToString(), gameUpdate.AllMoves);
                On(CMD.CaravanCreated.CMDToString(), gameUpdate.CaravanCreated);
            }
            else
            {
                Off(CMD.CreateMove.CMDToString(), gameUpdate.CreateMove);
                Off(CMD.RecallMove.CMDToString(), gameUpdate.RecallMove);
                Off(CMD.CancelMove.CMDToString(), gameUpdate.CancelMove);
                Off(CMD.FinishNowMove.CMDToString(), gameUpdate.FinishNowMove);
                Off(CMD.BoostMove.CMDToString(), gameUpdate.BoostMove);
                Off(CMD.AllMoves.CMDToString(), gameUpdate.AllMoves);
                Off(CMD.CaravanCreated.CMDToString(), gameUpdate.CaravanCreated);
            }
        }

        public void turnBigMapNodeNotificationsOn(bool on)
        {
            if (on)
            {
                // A NodeUpdate subscription is taken to mean NodeRemoved is registered too, so
                // both are skipped together and repeated calls add no duplicate handlers.
                if (!isAddedAndIsSingleOn(CMD.NodeUpdate.CMDToString()))
                {
                    On(CMD.NodeUpdate.CMDToString(), gameUpdate.NodeUpdate);
                    On(CMD.NodeRemoved.CMDToString(), gameUpdate.NodeRemoved);
                }
                // This command is keyed by the enum's ToString name rather than CMDToString and is
                // checked separately.
                string cmdTmp = CMD.GetBigMapCellState.ToString();
                if (!isAddedAndIsSingleOn(cmdTmp))
                {
                    On(cmdTmp, gameUpdate.GetBigMapCellState);
                }
            }
            else
            {
                Off(CMD.NodeUpdate.CMDToString(), gameUpdate.NodeUpdate);
                Off(CMD.NodeRemoved.CMDToString(), gameUpdate.NodeRemoved);
            }
        }

        public void turnServerNotificationsOn(bool on)
        {
            if (on)
            {
                On(CMD.Notification.CMDToString(), gameUpdate.Notification);
            }
            else
            {
                Off(CMD.Notification.CMDToString(), gameUpdate.Notification);
            }
        }


        private void authenticatedEvent(SocketIOEvent e)
        {
            if (!opened)
            {
                opened = true;
                if (OnSocketConnectStateChanged != null) OnSocketConnectStateChanged(true);
            }
        }

        private void authenticateEvent(SocketIOEvent e)
        {
            // The reply payload is built from Client.GameClient.headers, so the socket
            // authenticates with the same headers as the HTTP requests.
            var payload = new JSONObject(Client.GameClient.headers);
            Emit("authenticate", payload);
        }

        private void disconnectEvent(SocketIOEvent e)
        {
            // Disabling the component stops Unity from calling its per-frame methods.
            this.enabled = false;
            if (OnSocketConnectStateChanged != null) OnSocketConnectStateChanged(false);

            // Client.disconnect runs only when the socket was not closed during a pause, which the
            // inherited sockedClosedWhilePaused flag records.
            if (!sockedClosedWhilePaused)
            {
                Client.disconnect();
            }

            SingletonMono<GameApplication>.Instance.OnAppPauseEvent -= handleOnAppPauseEvent;
            opened = false;
        }

        public SocketIOEventHandlers getGameUpdate()
        {
            return gameUpdate;
        }

        public void disconnectSocket()
        {
            // With no open connection the method does nothing, and all handlers stay registered.
            if (!IsConnected) return;

            // Lifecycle handlers are removed before Close, so events raised while closing reach
            // none of these methods, including the Client.disconnect call in disconnectEvent.
            Off("connect", this.connectEvent);
            Off("disconnect", this.disconnectEvent);
            Off("authenticated", this.authenticatedEvent);
            Off("authenticate", this.authenticateEvent);
            Off("error", this.onErrorEvent);
            Off("close", this.closeEvent);

            turnBigMapMovesNotificationsOn(false);
            turnBigMapNodeNotificationsOn(false);
            turnServerNotificationsOn(false);

            Close();
            opened = false;
        }

        public override void OnDestroy()
        {
            OnSocketConnectStateChanged = null;
            base.OnDestroy();
        }

        public bool isOpened()
        {
            return opened;
        }

        // socket events
        private void onErrorEvent(SocketIOEvent e)
        {
            
        }

        private void closeEvent(SocketIOEvent e)
        {
            
        }

        private void handleOnAppPauseEvent(object sender, GameApplication.GameAppEventArgs e)
        {
            // gameIsPaused tracks both pause and resume.
            gameIsPaused = e.pause;
            // A ping thread is started only on pause, with a live connection, and when the
            // previous thread is not running; it receives the socket object as its start argument.
            if (e.pause && IsConnected && pausedPingThread.ThreadState != System.Threading.ThreadState.Running)
            {
                pausedPingThread = new System.Threading.Thread(RunPausedPingThread);
                pausedPingThread.Start(this.socket);
            }
        }
    }
}
