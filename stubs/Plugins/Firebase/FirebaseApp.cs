// Stands in for the Firebase app object, its editor extension and its task extension: no project, no connection; the database URL is only recorded.
// The host runs frames, presses and their continuations on one scheduler, its main thread, so a continuation "on the main thread" is queued there.
namespace Firebase {
    public class FirebaseApp {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
        internal string databaseUrl;
    }
}

namespace Firebase.Unity.Editor {
    public static class FirebaseEditorExtensions {
        public static void SetEditorDatabaseUrl(this FirebaseApp _app, string _url) {
            _app.databaseUrl = _url;
        }
    }
}

namespace Firebase.Extensions {
    using System;
    using System.Threading.Tasks;

    public static class TaskExtension {
        public static Task ContinueWithOnMainThread(this Task _task, Action<Task> _continuation) {
            return _task.ContinueWith(_continuation, TaskScheduler.Current);
        }

        public static Task ContinueWithOnMainThread<T>(this Task<T> _task, Action<Task<T>> _continuation) {
            return _task.ContinueWith(_continuation, TaskScheduler.Current);
        }
    }
}
