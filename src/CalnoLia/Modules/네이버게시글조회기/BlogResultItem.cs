/*
 * Holds one result row, a blog ID and its post count or failure text, as strings shown in the
 * results list.
 */
namespace CalnoLia.Modules.네이버게시글조회기;

public class BlogResultItem
{
    private string _blogId = string.Empty;
    private string _postCount = string.Empty;

    public string BlogId
    {
        get => _blogId;
        set => _blogId = value;
    }

    public string PostCount
    {
        get => _postCount;
        set => _postCount = value;
    }
}
