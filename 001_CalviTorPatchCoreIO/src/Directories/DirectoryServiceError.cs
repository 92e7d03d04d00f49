/*
 * Names the two failures directory operations report: the target already exists, or it is missing.
 */
namespace CalviTor.Patch.Core.IO.Directories
{
    public enum DirectoryServiceError
    {
        AlreadyExists,
        DoesNotExist
    }
}
