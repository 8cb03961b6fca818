/*
 * Username and password, serialized into the "session" object of the sign-in, sign-out and
 * token-renewal request bodies.
 */
using System;

namespace AlmeRel.Unity
{
    [Serializable]
    public class Session
    {
        public string username;
        public string password;
    }
}
