/// <summary>
/// Names the steps of a purchase flow as strings: the click and the payment, server verify-fulfill
/// and fulfill, unfulfilled requests, claiming, consuming and its result, and profile upload. Each
/// REQUEST_ step has a matching RECEIVE_ step. These are consts, so callers compile the values in,
/// and the string value, not the member name, is what gets passed on.
/// </summary>
public static class PurchageSetp
{
    public const string CLICK_PAY                       = "click_pay";
    public const string PAY                             = "pay";
    public const string REQUEST_SERVER_VERIFY_FULFILL   = "request_server_verify_fulfill";
    public const string RECEIVE_SERVER_VERIFY_FULFILL   = "receive_server_verify_fulfill";
    public const string REQUEST_SERVER_FULFILL          = "request_server_fulfill";
    public const string RECEIVE_SERVER_FULFILL          = "receive_server_fulfill";
    public const string REQUEST_UNFULFILLED             = "request_unfulfilled";
    public const string RECEIVE_UNFULFILLED             = "receive_unfulfilled";
    public const string CLAIM                           = "claim";
    public const string CONSUMED                        = "consumed";
    public const string CONSUME_RESULT                  = "consume_result";
    public const string REQUEST_PROFILE_UPLOAD          = "request_profile_upload";
    public const string RECEIVE_PROFILE_UPLOAD          = "recieve_profile_upload";
}
