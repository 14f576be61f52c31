namespace Zensania.SOLVETRA.PCS
{
    using Newtonsoft.Json;

    /// <summary>
    /// 用户信息
    /// </summary>
    public sealed class User
    {
        /// <summary>
        /// 用户登录名称
        /// </summary>
        public string LoginName { get; }
        /// <summary>
        /// 名
        /// </summary>
        public string FirstName { get; }
        /// <summary>
        /// 姓
        /// </summary>
        public string LastName { get; }
        /// <summary>
        /// 联系方式
        /// </summary>
        public string Email { get; }
        internal string AuthToken { get; private set; }
        public string SubscriptionLevel { get; private set; }
        internal User(string jsonUser)
        {
            dynamic dUser = JsonConvert.DeserializeObject<dynamic>(jsonUser);
            // DeserializeObject yields null for a "null" reply. All properties then stay null.
            if (dUser != null)
            {
                // email, firstName and lastName are required. A missing one is null, and calling
                // ToString on it throws.
                LoginName = dUser.email.ToString();
                FirstName = dUser.firstName.ToString();
                LastName = dUser.lastName.ToString();
                // LoginName and Email both come from the same email field.
                Email = dUser.email.ToString();
                // authToken and subscriptionLevel are optional. When absent, each becomes an empty
                // string, not null.
                AuthToken = (dUser.authToken != null) ? dUser.authToken.ToString() : string.Empty;
                SubscriptionLevel = (dUser.subscriptionLevel != null) ? dUser.subscriptionLevel.ToString() : string.Empty;
            }
        }

        public override string ToString()
        {
            // Each value is written as an escaped JSON string; a null one, as for a "null" reply,
            // is written as "".
            return "{\"FirstName\":" + JsonConvert.ToString(FirstName) + ",\"LastName\":" + JsonConvert.ToString(LastName) + ",\"LoginName\":" + JsonConvert.ToString(LoginName) + ",\"Email\":" + JsonConvert.ToString(Email) + "}";
        }
    }
}
