namespace Cytavan.Models
{
    /// <summary>An error answer of the API, thrown by the services that call it.</summary>
    public class ApiErrorResponse : Exception
    {
        public ApiErrorResponse(string? message = null) : base(message)
        {
        }
    }
}
