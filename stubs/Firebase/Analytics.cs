// Stand-in for Firebase Analytics: only a using needs the namespace.
namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
    }
}
