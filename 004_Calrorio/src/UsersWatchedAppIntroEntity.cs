/*
 * Records that one user id watched one intro type, and keeps the enum in the int _introType so
 * JsonUtility serializes it.
 */
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.Presenter;
using Calrorio.App;
using Calrorio.DataConnection.LocalDb;

[System.Serializable]
public class UsersWatchedAppIntroEntity
{
    public enum IntroType { Child, Student, Teacher, Parent }

    public string id;
    public int _introType;
    public IntroType introType { get { return (IntroType)_introType; } set { _introType = (int)value; } }
}
