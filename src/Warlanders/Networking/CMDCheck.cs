using UnityEngine;

namespace Warlanders.Networking
{
    /// <summary>
    /// Ties a command to the object it acts on (a building, a caravan, the shared battle object),
    /// so CmdQueue can order the commands of one object, and checks the server's answer.
    /// </summary>
    public class CMDCheck
    {
        private CMD cmd;
        private object obj;
        public System.Action<ClientAction> resHandler;

        public CMDCheck(CMD cmd, object obj)
        {
            this.cmd = cmd;
            this.obj = obj;
            resHandler = onResponse;
        }

        public object getobject()
        {
            return obj;
        }

        private void onResponse(ClientAction clientAction)
        {
            if (!clientAction.success())
            {
                Debug.LogError("CMD " + cmd + " failed: " + (int)clientAction.getResStatus() + " " + clientAction.getResponse());
            }
        }
    }
}
