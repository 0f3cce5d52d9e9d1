/*
 * Mediator notification carrying one text value, written with SetText, read with GetText.
 */
#region Imports

using MediatR;

#endregion

internal sealed class TextNotification2 : INotification {

    private string _text;

    public string GetText() {
        return _text;
    }

    public void SetText(string text) {
        _text = text;
    }
}
