using System.Collections;

namespace UI
{
    // What UIManager drives: a view is set up with its info, given its instantiated visual, then runs Intro/Outro.
    public interface IView
    {
        object Visual { get; set; }
        bool Permanent { get; }
        void Init(IViewInfo viewInfo);
        IEnumerator Intro();
        IEnumerator Outro();
    }

    // Data handed to a view when it is shown.
    public interface IViewInfo
    {
    }
}
