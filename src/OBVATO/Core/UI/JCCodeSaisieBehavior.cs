/*
 * While a CSRHandler is bound, this handles PreviewKeyDown on an element and rewrites text in
 * whichever TextBox or RichTextBox sent the key. Space, comma or period pass text before the caret
 * through ProcessText: the whole Text of a TextBox, or only the text run before the caret in a
 * RichTextBox. F6 asks the handler for a string through FindCSR, passes it through ProcessText and
 * inserts the result at the caret. ProcessText takes the caret index by ref, and the value it
 * leaves is used to place the caret. The key is never marked handled, so it still goes on to the
 * box.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Input;
using OBVATO.Core.UI.Behaviors;
using System.Windows.Documents;
using System.Windows.Controls;
 
namespace OBVATO.Core.UI
{
    public class JCCodeSaisieBehavior : Behavior<FrameworkElement>
    {

        // CSR Field
        public static readonly DependencyProperty CSRHandlerProperty =
            DependencyProperty.Register("CSRHandler", typeof(ICSRHandler), typeof(JCCodeSaisieBehavior), new UIPropertyMetadata());

        public ICSRHandler CSRHandler
        {
            get { return (ICSRHandler)GetValue(CSRHandlerProperty); }
            set { this.SetValue(CSRHandlerProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (CSRHandler != null)
            { 
                // Because this runs in the preview phase, the handler sees the text before the
                // space, comma or period is added.
                if (e.Key == Key.Space || e.Key == Key.OemComma || e.Key == Key.OemPeriod)
                {
                    if (e.OriginalSource is TextBox)
                    {
                        TextBox tb = (e.OriginalSource as TextBox);
                        if (tb != null && !string.IsNullOrEmpty(tb.Text))
                        {
                            // If ProcessText turns "abc" with caret 3 into "abcdef" and sets
                            // caretIndex to 6, the caret is placed at 6.
                            int caretIndex = tb.CaretIndex;
                            string newText = CSRHandler.ProcessText(tb.Text, ref caretIndex);

                            // Text is only written when it changed, and assigning it moves the
                            // caret, so the saved index is written back right after.
                            if (tb.Text != newText)
                            {
                                tb.Text = newText;
                                tb.CaretIndex = caretIndex;
                            }
                        }
                    }
                    else if (e.OriginalSource is RichTextBox)
                    {
                        // Any exception while editing the rich text is swallowed, and the key then
                        // goes on unchanged.
                        try
                        {
                            RichTextBox rtb = (e.OriginalSource as RichTextBox);
                            // Only the run directly before the selection start is used; if that
                            // run is empty, for example right after a formatting boundary, nothing
                            // is rewritten.
                            if (rtb != null && rtb.Selection.Start.GetTextRunLength(LogicalDirection.Backward) > 0)
                            {
                                TextPointer startOfText = rtb.CaretPosition;
                                string text = startOfText.GetTextInRun(LogicalDirection.Backward);
                                // The caret starts at the end of the extracted run, since the run
                                // ends at the caret.
                                int caretIndex = text.Length;

                                if(!string.IsNullOrEmpty(text))
                                {
                                    string newText = CSRHandler.ProcessText(text, ref caretIndex);

                                    if (text != newText)
                                    {
                                        // Stepping back one context position from the caret
                                        // reaches the start of the run, so deleting text.Length
                                        // symbols there removes exactly the text that was read,
                                        // and the new text goes in its place; the caret then moves
                                        // caretIndex symbols forward from that start.
                                        TextPointer beginningOfText = startOfText.GetNextContextPosition(LogicalDirection.Backward);

                                        beginningOfText.DeleteTextInRun(text.Length);
                                        beginningOfText.InsertTextInRun(newText);

                                        rtb.CaretPosition = beginningOfText.GetPositionAtOffset(caretIndex, LogicalDirection.Forward);
                                    }
                                }
                            }
                        }
                        catch {}
                    }
                }
                else if (e.Key == Key.F6 && CSRHandler != null)
                {
                    // A null or empty result from FindCSR inserts nothing.
                    string csr = CSRHandler.FindCSR();
                    if (!string.IsNullOrEmpty(csr))
                    {
                        if (e.OriginalSource is TextBox)
                        {
                            TextBox tb = (e.OriginalSource as TextBox);

                            if (tb != null)
                            {
                                int caretIndex = csr.Length;
                                string newText = CSRHandler.ProcessText(csr, ref caretIndex);

                                // The caret ends right after the inserted text: caret 4 with a
                                // result of length 5 gives 9.
                                int csrPos = tb.CaretIndex + newText.Length;
                                // Clearing the selection first makes the insertion replace it,
                                // because CaretIndex is read again after the selected text is
                                // removed.
                                tb.SelectedText = "";
                                tb.Text = tb.Text.Insert(tb.CaretIndex, newText);
                                tb.CaretIndex = csrPos;
                            }
                        }
                        else if (e.OriginalSource is RichTextBox)
                        {
                            RichTextBox rtb = (e.OriginalSource as RichTextBox);

                            if (rtb != null)
                            {
                                TextRange selection = new TextRange(rtb.Selection.Start, rtb.Selection.End);

                                // A non-empty selection is deleted first, using its length in
                                // symbols from start to end.
                                if (!selection.IsEmpty)
                                {
                                    int length = selection.Start.GetOffsetToPosition(selection.End);
                                    selection.Start.DeleteTextInRun(length);
                                }

                                TextPointer pointerVerJeton = rtb.CaretPosition;

                                int caretIndex = csr.Length;
                                string newText = CSRHandler.ProcessText(csr, ref caretIndex);

                                // The text goes in at the caret, and the caret position is not set
                                // again afterwards.
                                pointerVerJeton.InsertTextInRun(newText);
                            }
                        }
                    }
                }
            }
        }
    }
}
