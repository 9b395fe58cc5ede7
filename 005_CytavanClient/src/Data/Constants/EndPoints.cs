/*
 * Builds each relative route as a controller prefix plus the action name, so this constant is
 * "User/GetPersonalStreamSyncData".
 */
namespace Cytavan.Client.Data.Constants
{
    public class EndPoints
    {
        public class User
        {
            private const string Base = "User/";
            public const string GetPersonalStreamSyncData = Base + nameof(GetPersonalStreamSyncData);
        }
    }
}
