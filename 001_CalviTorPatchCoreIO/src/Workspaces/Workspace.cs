/*
 * Names a workspace. It is a mutable struct, so each copy has its own Name and setting it on a
 * copy leaves the other copies unchanged.
 */
using CalviTor.Patch.Core.Models.Builds;

namespace CalviTor.Patch.Core.IO.Workspaces
{
    public struct Workspace 
    {
        public string Name { get; set; }

        public Workspace(string name)
        {
            Name = name;
        }
    }
}
