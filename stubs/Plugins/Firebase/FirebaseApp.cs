// Stands in for the Firebase app object and its editor extension: no project, no connection; the database URL is only recorded.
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
