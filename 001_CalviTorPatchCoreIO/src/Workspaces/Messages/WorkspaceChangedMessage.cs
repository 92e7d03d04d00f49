/*
 * Message that pairs a workspace with the operation applied to it, so listeners get both in one
 * value.
 */
using CalviTor.Patch.Core.Utilities.Messaging;

namespace CalviTor.Patch.Core.IO.Workspaces.Messages
{
    public readonly struct WorkspaceChangedMessage : ICoreMessage
    {
        public readonly Workspace Workspace;
        public readonly WorkspaceOperation Operation;

        public WorkspaceChangedMessage(Workspace workspace, WorkspaceOperation operation)
        {
            Workspace = workspace;
            Operation = operation;
        }
    }
}
