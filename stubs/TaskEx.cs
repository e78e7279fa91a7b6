// Stand-in for TaskEx from Microsoft.Bcl.Async, which no package source here serves: only the members
// the installer calls, each handing on to Task.
namespace System.Threading.Tasks
{
    public static class TaskEx
    {
        public static Task Run(Func<Task> function) => Task.Run(function);

        public static Task Delay(int millisecondsDelay) => Task.Delay(millisecondsDelay);

        public static Task Delay(int millisecondsDelay, CancellationToken cancellationToken) =>
            Task.Delay(millisecondsDelay, cancellationToken);

        public static Task<TResult> FromResult<TResult>(TResult result) => Task.FromResult(result);
    }
}
