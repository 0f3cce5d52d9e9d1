/// <summary>
/// Holds the text, contact email and log of a support message in plain settable properties.
/// ToString returns only the text.
/// </summary>
public sealed class SupportMessage
{
    private string text;
    private string email;
    private string log;

    public SupportMessage()
    {
    }

    public string Text
    {
        get { return this.text; }
        set { this.text = value; }
    }

    public string Email
    {
        get { return this.email; }
        set { this.email = value; }
    }

    public string Log
    {
        get { return this.log; }
        set { this.log = value; }
    }

    public override string ToString()
    {
        return this.Text;
    }
}
