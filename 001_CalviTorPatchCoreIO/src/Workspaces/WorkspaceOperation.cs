namespace CalviTor.Patch.Core.IO.Workspaces
{
    /// <summary>
    /// What a <see cref="Messages.WorkspaceChangedMessage"/> reports was done to its workspace.
    /// </summary>
    public enum WorkspaceOperation
    {
        Created,
        Renamed,
        Deleted
    }
}
