/*
 * Finds LibGit2Sharp branches by name: RemoteBranch prefixes the name with origin/ to reach the
 * remote-tracking branch, while LocalBranch uses the name unchanged.
 */
using LibGit2Sharp;

namespace QuareVex.Shared.Extensions
{
    public static class BranchUtils
    {
        public static Branch RemoteBranch(this BranchCollection branchCollection, string name)
        {
            return branchCollection[$"origin/{name}"];
        }

        public static Branch LocalBranch(this BranchCollection branchCollection, string name)
        {
            return branchCollection[name];
        }
    }
}
