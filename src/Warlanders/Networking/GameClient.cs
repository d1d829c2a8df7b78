/*
 * Keeps the HTTP request headers and the saved login, and turns each server request into a
 * ClientAction that is tracked in a list while it runs. Every action goes through sendAction,
 * which subscribes removeAction to its completion. When an action completes, removeAction drops it
 * from the list and may send a command that CmdQueue was holding back behind it. URL builds every
 * endpoint string from one host and port, and its endpoint fields stay null until initHostAndPort
 * runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Warlanders.Networking
{
	/// <summary>
	/// GameClient is a component attached to the ClientManager.
	/// 
	/// The client sends actions. The action interfase allows the client
	/// to handle asyncroniusly all the request to the webserver
	/// and track the request and response state. 
	/// 
	/// The Actions sent also depends on the GameClient state
	/// that tracks server connecitity.
	/// </summary>
	public class GameClient : HttpClient
	{
		const short TIME_OUT_REQ_SEC = 5;
		const short AUTO_DISCONECT_SEC = 5;
		const short AUTO_ARE_YOU_HERE_SEC = 5;

		/// <summary>
		/// When this flag is on, setCredentials replaces whatever token and id it is given with the
		/// two inspector values below, and also saves them locally.
		/// </summary>
		[Header("Fake Credentials")]
		public bool _useFakeCredentials;
		public string _userID;
		public string _fbToken;

		public bool newClientPerSessionDebug;

		/// <summary>
		/// Starts with only Content-Type. setSessionID adds "session", and setCredentials adds
		/// "uid" and "token". hasSessionId, getID and getFbToken read their values from here.
		/// </summary>
		public Dictionary<string, string> headers;

		bool hasCredentialsSet;

		LatencyMeasure latencyMeasure;

		/// <summary>
		/// Holds every action that has been sent and not yet completed. The same list instance is
		/// handed to CmdQueue in Awake.
		/// </summary>
		IList<ClientAction> actions;

		/// <summary>
		/// Created empty in Awake and only exposed through getCmdPerObjectQueue. Nothing in this
		/// class adds entries.
		/// </summary>
		IDictionary<object, List<SendCmd>> cmdPerObjectQueue;

		CmdQueue cmdQueue;

		protected void Awake()
		{
			hasCredentialsSet = false;

			this.headers = new Dictionary<string, string>(1);

			this.headers.Add("Content-Type", "application/json");

			// Restores a login saved in an earlier run. This has to run after headers exists,
			// because setCredentials writes into it.
			if (hasCredentials())
			{
                string token = Singleton<SaveSys>.Instance.getString("LOGIN_FB_TOKEN", string.Empty, SaveSys.Mode.Local);
                string id = Singleton<SaveSys>.Instance.getString("LOGIN_USER_ID", string.Empty, SaveSys.Mode.Local);
                setCredentials(token, id);
            }

            actions = new List<ClientAction>(2);

			cmdPerObjectQueue = new Dictionary<object, List<SendCmd>>();

			// CmdQueue is built last because it needs the actions list that was created just
			// before it.
			cmdQueue = new CmdQueue(actions);
		}


		/// <summary>
		/// Sets the session id header if sessionID is a 
		/// not empty string.
		/// </summary>
		/// <param name="sessionID">Session I.</param>
		public void setSessionID(string sessionID)
		{
			// An empty or null id leaves any existing "session" entry unchanged, so hasSessionId
			// can still return true.
			if (!string.IsNullOrEmpty(sessionID))
				this.headers["session"] = sessionID;
			else
				Debug.Log("Client Login  , Fail");
		}

		/// <summary>
		/// Sets the credentials header if fbToken and userID,
		/// are a not empty strings.
		/// </summary>
		/// <param name="fbToken">Fb token.</param>
		/// <param name="userID">User I.</param>
		public void setCredentials(string fbToken, string userID)
		{
			if (_useFakeCredentials)
			{
				fbToken = _fbToken;
				userID = _userID;

                Debug.LogWarning("Using fake Credentials, be sure that the user \"" + userID + "\" Exist");
			}

			// Both values must be non-empty. Otherwise the headers and the saved values are left
			// as they were.
			hasCredentialsSet = !string.IsNullOrEmpty(fbToken) && !string.IsNullOrEmpty(userID);

			if (hasCredentialsSet)
            {
                this.headers["uid"] = userID;
                this.headers["token"] = fbToken;

                // Saving here is what lets hasCredentials and the next Awake find the login again.
                Singleton<SaveSys>.Instance.setString("LOGIN_FB_TOKEN", fbToken, SaveSys.Mode.Local);
                Singleton<SaveSys>.Instance.setString("LOGIN_USER_ID", userID, SaveSys.Mode.Local);
            }
			else
            {
                Debug.LogError("Client has credentials: NOT OK");
            }
		}

		/// <summary>
		/// Determines whether this instance has credentials.
		/// </summary>
		/// <returns><c>true</c> if this instance has credentials;
		/// otherwise, <c>false</c>.</returns>
		public bool hasCredentials()
		{
            // Reads only the saved values, not the headers. It can return true before
            // setCredentials has run in this session.
            string userId = Singleton<SaveSys>.Instance.getString("LOGIN_USER_ID", string.Empty, SaveSys.Mode.Local);
            string FbToken = Singleton<SaveSys>.Instance.getString("LOGIN_FB_TOKEN", string.Empty, SaveSys.Mode.Local);

            return !string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(FbToken);
        }

		/// <summary>
		/// Determines whether this instance has session identifier.
		/// </summary>
		/// <returns><c>true</c> if this instance has session identifier;
		/// otherwise, <c>false</c>.</returns>
		public bool hasSessionId()
		{
			return this.headers.ContainsKey("session");
		}

		/// <summary>
		/// Gets the latency with the server, connecti
		/// on ( average of 3 responses).
		/// </summary>
		/// <returns>The latency AV.</returns>
		public int getLatencyAvgMS()
		{
			// The measurer is created on the first call and reused on later calls, so every
			// average comes from the same instance.
			if (latencyMeasure == null)
				latencyMeasure = new LatencyMeasure(this);

			int latencyMS = 0;

			if (latencyMeasure != null)
				latencyMS = latencyMeasure.getLatencyAvgMS();

			return latencyMS;
		}


		/// <summary>
		/// Creates a client action that implements
		/// the sing up action.
		/// </summary>
		/// <returns>The up.</returns>
		/// <param name="onCmdComplete">On command complete callback that get called.</param>
		public ClientAction singUp(Action<ClientAction> onCmdComplete)
		{
			ClientAction cAction = null;

			cAction = new SignUpAction(this, onCmdComplete);

			sendAction(cAction);
			return cAction;
		}

		/// <summary>
		/// Creates a client action that implements a 
		/// login action.
		/// </summary>
		/// <returns>The in.</returns>
		/// <param name="onCmdComplete">On command complete callback that get called.</param>
		public ClientAction login(Action<ClientAction> onCmdComplete)
		{
			ClientAction cAction = null;

			cAction = new Login(this, onCmdComplete);

			sendAction(cAction);
			return cAction;
		}


		/// <summary>
		/// Creates a client action that implements a 
		/// request the user credentials (username, password) from the server.
		/// </summary>
		/// <returns>The credentials.</returns>
		/// <param name="onCmdComplete">On command complete callback that get called.</param>
		public ClientAction requestCredentials(Action<ClientAction> onCmdComplete)
		{
			ClientAction cAction = null;

			cAction = new RequestCredentials(this, onCmdComplete);

			sendAction(cAction);
			return cAction;
		}

		/// <summary>
		/// Creates a client action that implements a 
		/// put the user credentials (username, password) to the server.
		/// </summary>
		/// <returns>The credentials.</returns>
		/// <param name="onCmdComplete">On command complete callback that get called.</param>
		public ClientAction putCredentials(Action<ClientAction> onCmdComplete)
		{
			ClientAction cAction = null;

			cAction = new PutCredentials(this, onCmdComplete);

			sendAction(cAction);
			return cAction;
		}

		/// <summary>
		/// Creates a client action that implements a 
		/// request on the cmd api 
		/// </summary>
		/// <param name="cmd">Cmd.</param>
		/// <param name="args">Arguments.</param>
		public ClientAction sendCmd(CMD cmd, params string[] args)
		{
			ClientAction cAction = null;

			// No callback is given here, so the response handler of a CMDCheck built with a null
			// object is used as the completion callback.
			cAction = new SendCmd(this, cmd, new CMDCheck (cmd, null).resHandler, args);

			sendAction(cAction);

			return cAction;
		}


		/// <summary>
		/// Creates a client action that implements a 
		/// request on the cmd api 
		/// </summary>
		/// <returns>The cmd.</returns>
		/// <param name="cmd">Cmd.</param>
		/// <param name="onCmdComplete">On command complete callback that get called.</param>
		/// <param name="args">Arguments.</param>
		public ClientAction sendCmd(CMD cmd, Action<ClientAction> onCmdComplete, params string[] args)
		{
			ClientAction cAction = null;

			cAction = new SendCmd(this, cmd, onCmdComplete, args);

			sendAction(cAction);

			return cAction;
		}


		public ClientAction sendCmd(CMD cmd, object objCheck, params string[] args)
		{
			ClientAction cAction = null;

			// Unlike the overloads above, this overload passes the CMDCheck as its own argument
			// and routes the command through sendOrEnqueCMD, so it may wait behind earlier
			// commands.
			var sendcmd = new SendCmd(this, cmd, new CMDCheck(cmd, objCheck), args);
			cAction = sendcmd;

			sendOrEnqueCMD(sendcmd);
			return cAction;
		}

		public ClientAction sendCmd(CMD cmd, object objCheck, Action<ClientAction> onCmdComplete, params string[] args)
		{
			ClientAction cAction = null;

			var sendcmd = new SendCmd(
				this,
				cmd,
				new CMDCheck(cmd, objCheck),
				onCmdComplete,
				args
			);

			cAction = sendcmd;

			sendOrEnqueCMD(sendcmd);
			return cAction;
		}

		void sendOrEnqueCMD(SendCmd sendCmd, int indx = -1)
		{
			// If CmdQueue keeps the command, it is not sent now. removeAction sends it later, when
			// a SendCmd that it depends on completes. If CmdQueue does not keep it, it is sent at
			// once.
			bool hasBeenEnqueue = this.cmdQueue.tryToEnqueueCmd(sendCmd, false);

			if( ! hasBeenEnqueue ){
				sendAction (sendCmd);
			}
		}

		/// <summary>
		/// Sends the action.
		/// </summary>
		/// <param name="cAction">C action.</param>
		public void sendAction(ClientAction cAction)
		{
			// The action is added to the list and removeAction is subscribed before send runs.
			// This way, a completion raised while send is still running can still find the action
			// in the list and be cleaned up.
			actions.Add(cAction);
			cAction.OnActionComplete += removeAction;
			cAction.send();

		}


		/// <summary>
		/// 1. Despues de que el cliente recibe una respuesta
		/// este mismo remueve la accion asociada a la respuesta.
		/// 
		/// - Si el cliente tiene un comando en la cola esperando que se
		/// cumplan todas las dependencias de comandos previos, el cliente 
		/// envia el comando en la cola a la espera.  
		/// </summary>
		/// <param name="action">Action.</param>
		private void removeAction(ClientAction action)
		{
			// The action is removed and disposed for every outcome, including failures.
			actions.Remove(action);
			action.dispose();

			// Only SendCmd actions can release a queued command. For example, if command B was
			// queued behind A, A's completion lets tryToDequeueNextCmd return B, and B is then
			// sent through sendAction.
			SendCmd sendCmd = action as SendCmd;

			if (sendCmd != null)
			{
				SendCmd outSendCmd = null;
				if( this.cmdQueue.tryToDequeueNextCmd(sendCmd, out outSendCmd))
				{
					sendAction(outSendCmd);
				}
			}

			// Only these outcomes unsubscribe removeAction. For any other outcome, including the
			// connection-error branch, the handler stays attached, so a later completion of the
			// same action runs removeAction again.
			if (action.success() || action.notImplemented() || action.notFound() || action.teapot())
			{
				//these conditions make of the action as completed 
				//and the action will not retried.
				action.OnActionComplete -= removeAction;
			}
			else
			if (action.recvFailure() || action.badGateway() )
			{
				// Besides cancelling the action, this puts the shared network status into
				// connectionError.
				action.cancel();
				Client.NetworkStatus.setState(GameClientStatus.State.connectionError);
			}
			else
			{
			}
		}



		/// <summary>
		/// Clear this instance.
		/// </summary>
		public void clear()
		{
			// Each tracked action is cancelled before the list is emptied. Neither CmdQueue nor
			// cmdPerObjectQueue is touched.
			for (int i = 0; i < this.actions.Count; i++)
			{
				this.actions[i].cancel();
			}

			this.actions.Clear();
		}

		/// <summary>
		/// Gets the domain.
		/// </summary>
		/// <returns>The domain.</returns>
		/// <param name="onCmdComplete">On command complete.</param>
		public ClientAction getDomain(Action<ClientAction> onCmdComplete)
		{
			ClientAction cAction = null;

			cAction = new GetDomainAction(this, onCmdComplete);

			sendAction(cAction);

			return cAction;
		}


		/// <summary>
		/// Gets the server status.
		/// </summary>
		/// <returns>The server status.</returns>
		/// <param name="onCmdComplete">On command complete.</param>
		public ClientAction getServerStatus(Action<ClientAction> onCmdComplete)
		{
			ClientAction cAction = null;

			cAction = new GetServerStatus(this, onCmdComplete);

			sendAction(cAction);

			return cAction;
		}

		public ClientAction downloadBigMapTmpl(Action<ClientAction> onCmdComplete)
        {
			ClientAction cAction = null;

			cAction = new DownloadBigMapTmpl(this, onCmdComplete);

			sendAction(cAction);

			return cAction;
		}

		public string getID()
		{
			// setCredentials must have succeeded first. Otherwise the Dictionary indexer throws
			// KeyNotFoundException, and the same holds for getFbToken.
			return this.headers["uid"];
		}

		public string getFbToken()
		{
			return this.headers["token"];
		}

		public IList<ClientAction> getActions()
		{
			return this.actions;
		}

		public IDictionary<object, List<SendCmd>> getCmdPerObjectQueue()
		{
			return this.cmdPerObjectQueue;
		}

		enum State : byte
		{
			waitForReq,
			peekReq,
			waitForRes,
			disconected
		}
	}




	/// <summary>
	/// Http client that handles all the Api UR
	/// 
	/// </summary>
	public static class URL
	{
		const bool USE_HTTPS = false;

		public static string HOST = "203.0.113.10";
		public static string PORT = "18001";

		/// <summary>
		/// This string concatenation runs once, when the type is initialized. A later change to
		/// HOST does not change it, and neither does initHostAndPort.
		/// </summary>
		public static string REMOTE_SERVER_SELECTOR =
			"http://" 
		+HOST + "/url?v="
			+ Constants.gameVersion
		;

		//List of Uri
		public static string LOGIN = null;
		public static string SIGNUP = null;
		public static string GAME_VERSION = null;
		public static string SERVER_STATUS = null;
		public static string DOWNLOAD_BIGMAP_TMPL = null;

		public static string DEBUG_CREATE = null;
		public static string DEBUG_REMOVE = null;

		public static string CMD = null;
		public static string GET_SERVER_TIME = null;
		public static string SOCKET = null;
		public static string REQUEST_CREDENTIALS;
		public static string PUT_CREDENTIALS;


		/// <summary>
		/// Inits network gorup constants.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="port">Port.</param>
		public static void initHostAndPort(string host, string port)
		{
			// Joins the two parts with a colon. For example, host "h" and port "80" become "h:80".
			string urlPortOnly = (host + ":" + port);
            initHostAndPort(urlPortOnly);
		}

		/// <summary>
		/// Inits the host and port.
		/// </summary>
		/// <param name="url">URL : IP + Port</param>
		public static void initHostAndPort(string url)
		{
			string urlHttp = "http://" + url;
			string urlWs = "ws://" + url;

			init(urlHttp, urlWs);
		}

		static void init(string httpUrl, string socketUrl)
		{
			LOGIN = httpUrl + "/api/v1/users/login";
			SIGNUP = httpUrl + "/api/v1/users/signup";
			GAME_VERSION = httpUrl + "/api/v1/game/version";
			SERVER_STATUS = httpUrl + "/api/v1/game/status";
			DOWNLOAD_BIGMAP_TMPL = httpUrl + "/api/v1/game/bigmaptmpl";

			DEBUG_CREATE = httpUrl + "/api/v1/users/create";
			DEBUG_REMOVE = httpUrl + "/api/v1/users/remove";

			CMD = httpUrl + "/api/v1/cmd";
			GET_SERVER_TIME = httpUrl + "/servertime";
			// SOCKET is the only endpoint built from the ws base, and the query string is appended
			// directly to it.
			SOCKET = socketUrl + "/socket.io/?EIO=4&transport=websocket";
			// REQUEST_CREDENTIALS and PUT_CREDENTIALS get the same URL string.
			REQUEST_CREDENTIALS = httpUrl + "/api/v1/users";
			PUT_CREDENTIALS = httpUrl + "/api/v1/users";
		}
	}

	/// <summary>
	/// CMD ex.
	/// </summary>
	public static class CMDExtensions
	{
		/// <summary>
		/// A single instance is created when the type is initialized, and every reader of this
		/// field gets that same object.
		/// </summary>
		public static object saredObjCMD = new object();
	}

}
