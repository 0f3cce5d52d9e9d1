/// <summary>
/// Mutable holder for a filter's query mode, label and code. It counts as active whenever its mode
/// is anything other than QueryMode.Disabled.
/// </summary>
internal sealed class Filter
{
    private QueryMode _status;
    private string _label;
    private string _code;

    public QueryMode GetStatus() => _status;

    public void SetStatus(QueryMode status) => _status = status;

    public string GetLabel() => _label;

    public void SetLabel(string label) => _label = label;

    public string GetCode() => _code;

    public void SetCode(string code) => _code = code;

    public bool IsActive() => GetStatus() != QueryMode.Disabled;
}
