// Stand-in of the Google Analytics plug-in: ExceptionHitBuilder (plain: keeps the description and fatal flag for an exception hit).
public class ExceptionHitBuilder
{
    string exceptionDescription = string.Empty;
    bool fatal;

    public string GetExceptionDescription() { return exceptionDescription; }
    public bool IsFatal() { return fatal; }
}
