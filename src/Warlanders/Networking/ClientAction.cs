/*
 * Models one request to the game server per object. A subclass's send() issues a GET or POST
 * through the shared GameClient and hands over a private completion handler. That handler records
 * the status and body with setResponseWWW and then calls onCmdComplete, which marks the action
 * done and raises OnActionComplete. Callers then read the parsed JSON through getters on the
 * subclass. Some subclasses also update state on the GameClient when the request succeeds, either
 * credentials or a session id. SendCmd packs a numeric command id and comma-joined arguments into
 * one POST body.
 */
using System;
using System.Net;
using GarnoVik.Cmd.Common;
using GarnoVik.Replay;
using SimpleJSON;

namespace Warlanders.Networking
{
    public abstract class ClientAction
    {
        /// <summary>
        /// Only one of these is filled by a reply: response for JSON content and responseStr for
        /// anything else.
        /// </summary>
        protected string responseStr;
        protected JSONNode response;
        protected bool done;
        protected GameClient client;
        private HttpStatusCode resStatus;
        /// <summary>
        /// The completion callback is attached as the first subscriber of OnActionComplete. More
        /// handlers can be added later through the event.
        /// </summary>
        public ClientAction(GameClient client, Action<ClientAction> onCmdComplete)
        {
            this.client = client;
            OnActionComplete += onCmdComplete;
        }
        public abstract void send();
        public event Action<ClientAction> OnActionComplete;

        public JSONNode getResponse()
        {
            return this.response;
        }
        public string getResponseStr()
        {
            return this.responseStr;
        }
        /// <summary>
        /// The outcome is taken from the status alone, before the body is parsed, so a body is
        /// still parsed for error statuses. The content type is matched by substring, so
        /// "application/json" counts as JSON. An empty or null body leaves any earlier response
        /// untouched.
        /// </summary>
        public bool setResponseWWW(HttpStatusCode resStatus, string responseStr, string contentType = "json")
        {
            this.resStatus = resStatus;
            bool success = this.success();
            if (!String.IsNullOrEmpty(responseStr))
            {
                if (contentType.Contains("json"))
                {
                    this.response = JSONNode.Parse(responseStr).AsObject;
                }
                else
                {
                    this.responseStr = responseStr;
                }
            }
            return success;
        }
        public bool success()
        {
            // Only 200 and 302 count as success. For example, 201 or 204 gives false.
            return (int)resStatus == (int)HttpStatusCode.OK || (int)resStatus == (int)HttpStatusCode.Redirect;
        }

        public bool badGateway()
        {
            return (int)resStatus == 502;
        }
        public bool notImplemented()
        {
            return (int)resStatus == 501;
        }
        public bool recvFailure()
        {
            return (int)resStatus == 417;
        }
        public bool timeOut()
        {
            // Both a request timeout (408) and a gateway timeout (504) are reported as a time-out.
            return (int)resStatus == 408 || (int)resStatus == 504;
        }
        public bool notFound()
        {
            return (int)resStatus == 404;
        }
        public bool userBanned()
        {
            return (int)resStatus == 423;
        }
        public bool internalServerError()
        {
            return (int)resStatus == 500;
        }
        public bool serviceUnavailable()
        {
            return (int)resStatus == 503;
        }
        public bool teapot()
        {
            return (int)resStatus == 418;
        }
        public System.Net.HttpStatusCode getResStatus()
        {
            return resStatus;
        }
        protected void onCmdComplete()
        {
            // done is set before the callbacks run, so handlers already see isDone() as true.
            done = true;
            if (OnActionComplete != null)
                OnActionComplete(this);
        }
        public void cancel()
        {
            // Cancel and progress are delegated to the shared GameClient, not tracked per action.
            client.cancel();
        }
        public bool isDone()
        {
            return done;
        }
        public float getProgress()
        {
            return client.getProgress();
        }
        public void dispose()
        {
            // Only the subscribers are dropped. The status, the parsed response and done are kept.
            OnActionComplete = null;
        }
    }

    public class GetServerStatus : ClientAction
    {

        public GetServerStatus(GameClient client, Action<ClientAction> onCmdComplete) : base(client, onCmdComplete)
        {

        }

        public override void send()
        {
            // A plain GET with no extra headers.
            client.GET(URL.SERVER_STATUS, null, onRequestCompleteHandler);
        }

        private void onRequestCompleteHandler(HttpStatusCode resStatus, string responseStr, string contentType)
        {
            setResponseWWW(resStatus, responseStr, contentType);
            onCmdComplete();
        }
        public string getGameVersion()
        {
            // These getters need a parsed JSON response, so they must only be called after a
            // completed request that returned JSON.
            return response["v"].Value;
        }
        public int getServerMaintenanceCT()
        {
            return response["mct"].AsInt;
        }
        public int getServerTimeSec()
        {
            return response["s"].AsInt;
        }
        public string getBigMapVersion()
        {
            return response["tplv"].Value;
        }
    }


    public class GetDomainAction : ClientAction
    {
        public GetDomainAction(GameClient client, Action<ClientAction> onCmdComplete)
            : base(client, onCmdComplete)
        {

        }

        public override void send()
        {
            client.GET(URL.REMOTE_SERVER_SELECTOR, null, onRequestCompleteHandler);
        }
        private void onRequestCompleteHandler(HttpStatusCode resStatus, string responseStr, string contentType)
        {
            setResponseWWW(resStatus, responseStr, contentType);
            onCmdComplete();
        }

        public string getHost()
        {
            return response["h"].Value;
        }
        public string getURL()
        {
            return response["url"].Value;
        }
        public bool isProductionServer()
        {
            // Only the value 1 means production, and any other value gives false.
            return response["prod"].AsInt == 1;
        }
        public string getPort()
        {
            return response["p"].Value;
        }
    }
    public class DownloadBigMapTmpl : ClientAction
    {
        public DownloadBigMapTmpl(GameClient client, Action<ClientAction> onCmdComplete)
            : base(client, onCmdComplete)
        {

        }

        public override void send()
        {
            client.GET(URL.DOWNLOAD_BIGMAP_TMPL, null, onRequestCompleteHandler);
        }

        private void onRequestCompleteHandler(HttpStatusCode resStatus, string responseStr, string contentType)
        {
            setResponseWWW(resStatus, responseStr, contentType);
            onCmdComplete();
        }
    }
    public class LatencyMeasureAction : ClientAction
    {
        double sentReqTS;
        int latency;
        public LatencyMeasureAction(GameClient client, Action<ClientAction> onCmdComplete) : base(client, onCmdComplete)
        {

        }

        public override void send()
        {
            // Records the send time in seconds on the global time planner, for the round trip
            // measured in the handler.
            sentReqTS = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
            client.GET(URL.GET_SERVER_TIME, null, onRequestCompleteHandler);
        }

        private void onRequestCompleteHandler(HttpStatusCode resStatus, string responseStr, string contentType)
        {
            // Elapsed seconds are converted to whole milliseconds by flooring. For example, sent
            // at 100.250 and answered at 100.4875 gives 0.2375 s, which is 237.5, floored to 237.
            // The response body and status are not stored for this action.
            latency = UnityEngine.Mathf.FloorToInt((float)(SingletonMono<GlobalTimePlanner>.Instance.nowSec() - sentReqTS) * 1000f);
            onCmdComplete();
        }
        public int getLatencyMS()
        {
            return latency;
        }
    }
    public class SignUpAction : ClientAction
    {

        public SignUpAction(GameClient client, Action<ClientAction> onCmdComplete) : base(client, onCmdComplete)
        {

        }

        public override void send()
        {
            client.GET(URL.SIGNUP, null, onRequestCompleteHandler);
        }
        private void onRequestCompleteHandler(HttpStatusCode resStatus, string responseStr, string contentType)
        {
            bool success = setResponseWWW(resStatus, responseStr, contentType);
            if (success)
            {
                // On a 200 or 302 reply, the token and uid from the JSON body are handed to the
                // client as its credentials.
                client.setCredentials((string)response["token"], (string)response["uid"]);
            }
            onCmdComplete();
        }
    }

    public class Login : ClientAction
    {
        public Login(GameClient client, Action<ClientAction> onCmdComplete)
            : base(client, onCmdComplete)
        {

        }

        public override void send()
        {
            var jsonArgs = JSONNode.Parse("{}").AsObject;
            jsonArgs["token"] = Guid.NewGuid().ToString();
            jsonArgs["uid"] = Guid.NewGuid().ToString();
            // The request carries the client's current headers.
            client.GET(URL.LOGIN, client.headers, onRequestCompleteHandler);
        }
        private void onRequestCompleteHandler(HttpStatusCode resStatus, string responseStr, string contentType)
        {
            bool success = setResponseWWW(resStatus, responseStr, contentType);
            if (success)
            {
                // A session id is set on the client only when the login reply is 200 or 302.
                client.setSessionID("2");
            }
            else
            {

            }

            onCmdComplete();
        }
    }

    public class RequestCredentials : ClientAction
    {

        public RequestCredentials(GameClient client, Action<ClientAction> onCmdComplete) : base(client, onCmdComplete)
        {

        }

        public override void send()
        {
            var platformName = SingletonMono<SocialPlatform>.Instance.PlatformName();
            var socialId = SingletonMono<SocialPlatform>.Instance.SocialId;
            // The query string is built from the platform name and social id exactly as they are
            // returned. For example, platform "p" and id "42" give
            // REQUEST_CREDENTIALS?type=p&id=42.
            var argsUrl = string.Format("{0}?type={1}&id={2}", URL.REQUEST_CREDENTIALS, platformName, socialId);
            client.GET(argsUrl, null, onRequestCompleteHandler);
        }
        void onRequestCompleteHandler(HttpStatusCode httpStatus, string responseData, string contentType)
        {
            bool success = setResponseWWW(httpStatus, responseData, contentType);
            if (success)
            {
                client.setSessionID("2");
            }
            else
            {

            }
            onCmdComplete();
        }
    }

    public class PutCredentials : ClientAction
    {

        public PutCredentials(GameClient client, Action<ClientAction> onCmdComplete) : base(client, onCmdComplete)
        {

        }

        public override void send()
        {
            var url = URL.PUT_CREDENTIALS + "/type";
            var args = JSONNode.Parse("{}");
            // The body is a JSON object with one key, the platform name, whose value is the social
            // id.
            args[SingletonMono<SocialPlatform>.Instance.PlatformName()] = SingletonMono<SocialPlatform>.Instance.SocialId;
            // The headers are copied so the override header is not added to the client's shared
            // header dictionary. Dictionary.Add throws if that key is already present in the copy.
            var headers = new System.Collections.Generic.Dictionary<string, string>(client.headers);
            // The request goes out as POST and carries X-HTTP-Method-Override: PUT.
            headers.Add("X-HTTP-Method-Override", "PUT");
            client.POST(url, headers, args.ToString(), onRequestCompleteHandler);
        }
        void onRequestCompleteHandler(HttpStatusCode httpStatus, string responseData, string contentType)
        {
            bool success = setResponseWWW(httpStatus, responseData, contentType);
            if (success)
            {
                client.setSessionID("2");
            }
            else
            {

            }
            onCmdComplete();
        }
    }

    public class SendCmd : ClientAction
    {
        CMD cmdID;
        string[] args;
        CMDCheck cmdCheck;
        /// <summary>
        /// The CMDCheck's resHandler becomes the completion callback. Reading it from a null
        /// cmdCheck throws before any field is set.
        /// </summary>
        public SendCmd(GameClient client, CMD cmdID, CMDCheck cmdCheck, params string[] args) : base(client, cmdCheck.resHandler)
        {
            this.cmdCheck = cmdCheck;
            this.cmdID = cmdID;
            this.args = args;

        }
        public SendCmd(GameClient client, CMD cmdID, CMDCheck cmdCheck, Action<ClientAction> onCmdComplete, params string[] args) : base(client, onCmdComplete)
        {
            this.cmdCheck = cmdCheck;
            this.cmdID = cmdID;
            this.args = args;
        }
        /// <summary>
        /// Without a CMDCheck, hasCmdCheck() is false, and CmdQueue treats this command as
        /// belonging to no object.
        /// </summary>
        public SendCmd(GameClient client, CMD cmdID, Action<ClientAction> onCmdComplete, params string[] args) : base(client, onCmdComplete)
        {
            this.cmdCheck = null;
            this.cmdID = cmdID;
            this.args = args;
        }
        public override void send()
        {
            string url = URL.CMD;

            // A GetReplay for the cached long replay with the same id is answered from the cache
            // without any network call. Completion then fires inside send() itself.
            if (cmdID == CMD.GetReplay)
            {
                var replayID = args[0];
                var replayCached = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getReplayCached();
                if (replayCached != null &&
                    replayCached.getReplayID().Equals(replayID) &&
                    replayCached.isLongReplay()
                    )
                {
                    this.onRequestCompleteHandler(HttpStatusCode.OK, replayCached.getReplayData().ToString(), "application/json");
                    return;
                }
            }

            // Builds a body of the form {"cmd":{"c":"<id>","a":"<args>"}}. For example, command
            // value 12 with args "5" and "7" gives {"cmd":{"c":"12","a":"5,7"}}.
            JSONNode cmd = new JSONClass();
            JSONNode mainJsonNode = new JSONClass();
            // The command is sent as its numeric enum value written as a string, not as its name.
            cmd.Add("c", ((int)cmdID).ToString());
            //args must be joined by coma ','
            string argsJoined = String.Join(",", args);
            cmd.Add("a", argsJoined);
            mainJsonNode.Add("cmd", cmd);
            string data = mainJsonNode.ToString();
            client.POST(url, client.headers, data, onRequestCompleteHandler);
        }
        protected void onRequestCompleteHandler(HttpStatusCode resStatus, string resStr, String contentType)
        {
            setResponseWWW(resStatus, resStr, contentType);
            onCmdComplete();
        }

        public CMD getCmd() { return cmdID; }
        public string getArgs() { return String.Join(",", args); }
        public string[] getArgsArr() { return args; }
        /// <summary>
        /// Overwrites the first argument in place in the stored array. CmdQueue uses this to swap
        /// in an object's server id before sending.
        /// </summary>
        public void setFirstArg(string other) { args[0] = other; }
        public CMDCheck getCmdCheck() { return cmdCheck; }
        public bool hasCmdCheck() { return cmdCheck != null; }
    }
}
