// Stand-in of the Unity engine: ILogger, what Debug.logger returns (real: logEnabled switches Debug's output).
namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }
}
