// Stand-in for the host's Autodesk.Revit.UI.TaskDialog (RevitAPIUI): no screen here, so Show
// prints its text to the console, records it in Shown, and answers from Answers (set by the host
// or a test beforehand) or else with the dialog's default button.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public class TaskDialog
    {
        /// <summary>Every dialog shown, as (title, instruction), oldest first.</summary>
        public static List<KeyValuePair<string, string>> Shown { get; } = new List<KeyValuePair<string, string>>();

        /// <summary>The answers the next dialogs give, in order.</summary>
        public static Queue<TaskDialogResult> Answers { get; } = new Queue<TaskDialogResult>();

        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            return Show(title, mainInstruction, TaskDialogCommonButtons.Close);
        }

        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons)
        {
            return Show(title, mainInstruction, buttons, DefaultResult(buttons));
        }

        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons,
            TaskDialogResult defaultButton)
        {
            Shown.Add(new KeyValuePair<string, string>(title, mainInstruction));
            Console.WriteLine("[TaskDialog] " + title + ": " + mainInstruction);
            return Answers.Count > 0 ? Answers.Dequeue() : defaultButton;
        }

        private static TaskDialogResult DefaultResult(TaskDialogCommonButtons buttons)
        {
            if ((buttons & TaskDialogCommonButtons.Ok) != 0)
            {
                return TaskDialogResult.Ok;
            }

            if ((buttons & TaskDialogCommonButtons.Yes) != 0)
            {
                return TaskDialogResult.Yes;
            }

            if ((buttons & TaskDialogCommonButtons.No) != 0)
            {
                return TaskDialogResult.No;
            }

            if ((buttons & TaskDialogCommonButtons.Cancel) != 0)
            {
                return TaskDialogResult.Cancel;
            }

            if ((buttons & TaskDialogCommonButtons.Retry) != 0)
            {
                return TaskDialogResult.Retry;
            }

            return TaskDialogResult.Close;
        }
    }
}
