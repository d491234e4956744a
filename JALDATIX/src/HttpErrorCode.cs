/*
 * Init caches row 0 of the HTTP error code table; V returns it, and is null before Init.
 */
using JALDATIX.Framework;

public class HttpErrorCode : Singleton<HttpErrorCode>
{
    private TableHttpErrorCode m_HttpErrorCode;

    public void Init()
    {
        m_HttpErrorCode = TableManager.GetHttpErrorCodeByIndex(0);
    }
    
    public TableHttpErrorCode V
    {
        get { return m_HttpErrorCode; } 
    }
}
