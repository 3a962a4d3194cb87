// Stands in for Firebase Authentication: anonymous sign-in gives a generated user; nothing leaves the machine.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Auth {
    public interface IUserInfo {
        string DisplayName { get; }
    }

    public class FirebaseUser : IUserInfo {
        public string UserId { get; } = Guid.NewGuid().ToString("N").Substring(0, 28);
        public string DisplayName { get { return string.Empty; } }
        public bool IsAnonymous { get { return true; } }
        public bool IsEmailVerified { get { return false; } }
        public IEnumerable<IUserInfo> ProviderData { get { return new IUserInfo[0]; } }
    }

    public class FirebaseAuth {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();
        public event EventHandler StateChanged;
        public FirebaseUser CurrentUser { get; private set; }

        /// <summary>
        /// Completes at once and raises StateChanged before returning; Firebase signs in over the
        /// network and finishes the task later.
        /// </summary>
        public Task<FirebaseUser> SignInAnonymouslyAsync() {
            if (CurrentUser == null) {
                CurrentUser = new FirebaseUser();
                if (StateChanged != null) StateChanged(this, EventArgs.Empty);
            }
            return Task.FromResult(CurrentUser);
        }
    }
}
