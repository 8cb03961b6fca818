/*
 * Describes a signed-in user as a read-only record whose values come from one of three
 * constructors. Each constructor fills only its own subset: either id, username and token, or name
 * and email. Fields that are not set stay at their defaults (0 or null). The login callback in
 * TapUI reads UserName and UserToken from the user it receives.
 */
namespace AlmeRel.Unity
{
    public interface ITapUser
    {
        int UserID { get; }
        string UserName { get; }
        string Name { get; }
        string Email { get; }
        string UserToken { get; }
    }

    public class TapUser : ITapUser
    {
        private int _userID;
        private string _email;
        private string _name;
        private string _userName;
        private string _userToken;

        /// <summary>
        /// Leaves every field at its default: UserID 0 and all strings null.
        /// </summary>
        public TapUser()
        {
        }
        public TapUser(int _userID, string _userName, string _userToken)
        {
            this._userID = _userID;
            this._userName = _userName;
            this._userToken = _userToken;
        }
        public TapUser(string _name, string _email)
        {
            this._email = _email;
            this._name = _name;
        }

        public int UserID
        {
            get { return _userID; }
        }
        public string Email
        {
            get { return _email; }
        }
        public string UserName
        {
            get { return _userName;  }
        }
        public string Name
        {
            get { return _name; }
        }

        public string UserToken
        {
            get { return _userToken; }
        }
    }
}
