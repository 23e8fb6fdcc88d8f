// Stand-in of the Google Analytics plug-in: ExceptionHitBuilder (plain: keeps the description and fatal flag for an exception hit).
public class ExceptionHitBuilder
{
    string exceptionDescription = string.Empty;
    bool fatal;

    public ExceptionHitBuilder SetExceptionDescription(string exceptionDescription)
    {
        this.exceptionDescription = exceptionDescription;
        return this;
    }

    public ExceptionHitBuilder SetFatal(bool fatal)
    {
        this.fatal = fatal;
        return this;
    }

    public string GetExceptionDescription() { return exceptionDescription; }
    public bool IsFatal() { return fatal; }
}
