/*
 * Login request that posts a force flag. The response type is fully qualified because, inside this
 * namespace, Login names this request class.
 */
using Drarivan.Models;
using Drarivan.Models.Apis.Responses;
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
    [EntryPoint("/user/login")]
    public class Login : Api<Drarivan.Models.Apis.Responses.Login>
    {
        [PostParam("force")]
        protected bool m_force;

        public Login() { }

        public Login(bool forceOverWrite)
        {
            m_force = forceOverWrite;
        }
    }
}
