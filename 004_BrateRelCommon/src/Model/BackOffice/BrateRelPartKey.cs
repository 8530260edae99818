namespace BrateRel.Common.Model.BackOffice
{
    /// <summary>
    /// Identifies a part by its company and part number; equal when both are equal.
    /// </summary>
    public sealed record BrateRelPartKey(string BrateRelCompany, string PartNumber);
}
