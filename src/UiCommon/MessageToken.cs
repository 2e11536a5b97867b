/*
 * Tokens for OK and cancel sent toward the view or the view model, plus a key-up token.
 */
namespace UiCommon
{
    public enum MessageToken
    {
        OkToView,
        CancelToView,
        OkToViewModel,
        CancelToViewModel,
        KeyUp
    }
}
