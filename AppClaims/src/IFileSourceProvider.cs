/*
 * Lists file sources, each giving a prompt string and an async AttachmentFileInfo, and the
 * internal variant also carries a typed icon.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IFileSourceProvider
    {
        IList<IFileSource> Sources { get; }
    }

    internal interface IIconFileSource<TIcon>
        : IFileSource
    {
        TIcon Icon { get; }
    }

    public interface IFileSource
    {
        string Prompt { get; }

        Task<AttachmentFileInfo> GetFileDataAsync();
    }
}
