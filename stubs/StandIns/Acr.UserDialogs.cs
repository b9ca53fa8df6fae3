// Stand-in for Acr.UserDialogs. The phone stand-in has no screen for dialogs, so they are shown on the
// console: the message is written to standard output and an answer is read as one line from standard
// input; end of input cancels.
namespace Acr.UserDialogs
{
    public enum MaskType { Black, None }
    public enum InputType { Default }

    public class PromptResult(bool ok, string value)
    {
        public bool Ok { get; } = ok;
        public string Value { get; } = value;
    }

    public interface IProgressDialog
    {
        string Title { get; set; }
        void Show();
        void Hide();
        Task ShowAsync();
        Task CancelAsync();
    }

    public class UserDialogs
    {
        int showing;

        public static UserDialogs Instance { get; } = new();

        public bool IsShowing => showing > 0;

        /// <summary>
        /// This stub ignores onCancel, cancelText and maskType, so no cancel button is offered and
        /// onCancel never runs. The library shows a cancel button when onCancel is given and calls
        /// it when the button is tapped.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new ProgressDialog(this) { Title = title };
            if (show) dialog.Show();
            return dialog;
        }

        /// <summary>
        /// Here the task completes at once. The library's alert task completes only when the user
        /// dismisses the dialog.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            Console.WriteLine($"[{title}] {message}");
            return Task.CompletedTask;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            var answer = Ask($"[{title}] {message} ({okText}: yes / {cancelText}: no)");
            return Task.FromResult(answer != null && (answer.StartsWith("y", StringComparison.OrdinalIgnoreCase) || answer == okText));
        }

        public Task<PromptResult> PromptAsync(string message, string title, string okText, string cancelText, string placeholder, InputType inputType)
        {
            var answer = Ask($"[{title}] {message} (type the text; {cancelText}: end of input)");
            return Task.FromResult(new PromptResult(answer != null, answer));
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var answer = Ask($"[{title}] {string.Join(" / ", buttons)} ({cancel}: anything else)");
            return Task.FromResult(buttons.Contains(answer) ? answer : cancel);
        }

        static string Ask(string question)
        {
            Console.WriteLine(question);
            return Console.ReadLine()?.Trim();
        }

        sealed class ProgressDialog(UserDialogs dialogs) : IProgressDialog
        {
            bool shown;

            public string Title { get; set; }

            public void Show()
            {
                if (shown) return;
                shown = true;
                dialogs.showing++;
                Console.WriteLine($"({Title ?? "Loading"})");
            }

            public void Hide()
            {
                if (!shown) return;
                shown = false;
                dialogs.showing--;
            }

            public Task ShowAsync()
            {
                Show();
                return Task.CompletedTask;
            }

            public Task CancelAsync()
            {
                Hide();
                return Task.CompletedTask;
            }
        }
    }
}
