// Stand-in for the InControl input plug-in (not the real plug-in): only here so that `using InControl;` compiles; the game calls nothing in it.
namespace InControl
{
    public static class InputManager
    {
    }
}
