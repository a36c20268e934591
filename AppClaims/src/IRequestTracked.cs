using System;

namespace App.Claims
{
    /// <summary>
    /// A claim submission response that carries the id of the queued request it answers.
    /// </summary>
    public interface IRequestTracked
    {
        Guid RequestId { get; set; }
    }
}
