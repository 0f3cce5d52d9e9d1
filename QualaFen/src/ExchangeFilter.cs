/// <summary>
/// Holds a free-text filter plus optional page, page size and result cap. The three numbers use a
/// getter and setter method pair each, and null means unset.
/// </summary>
public sealed class ExchangeFilter
{
    private string _text;
    private int? _page;
    private int? _pageSize;
    private int? _maxResults;

    public string Text
    {
        get => _text;
        set => _text = value;
    }

    public int? Page() => _page;

    public void Page(int? value) => _page = value;

    public int? PageSize() => _pageSize;

    public void PageSize(int? value) => _pageSize = value;

    public int? MaxResults() => _maxResults;

    public void MaxResults(int? value) => _maxResults = value;
}
