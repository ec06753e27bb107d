/*
 * Checks through the data annotation validator that a statement-of-work signature needs a typed
 * name, a title and a signature image. It also checks that DateSignedString formats DateSigned
 * with the culture's general "g" pattern.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Models.StatementsOfWork;
using Xunit;

namespace QuareVex.Tests;

public class CustomerProposalsTests
{
    [Fact]
    public void SowSignatureEditModel_AsksForNameTitleAndSignature()
    {
        var model = new SowSignatureEditModel { SowId = "w1", DateSigned = new DateTime(2026, 3, 5, 14, 30, 0) };
        var errors = new List<ValidationResult>();

        Assert.False(Validator.TryValidateObject(model, new ValidationContext(model), errors, true));
        // The messages are compared unsorted, so this expectation depends on the order in which
        // the validator reports them.
        Assert.Equal(["Full name is required", "Signature is required", "Title / Position is required"], errors.Select(e => e.ErrorMessage));

        model.TypedName = "Carol Buyer";
        model.Title = "CTO";
        model.SigBase64 = "data:image/png;base64,iVBORw0KGgo=";
        Assert.True(Validator.TryValidateObject(model, new ValidationContext(model), errors, true));
        Assert.Equal(new DateTime(2026, 3, 5, 14, 30, 0).ToString("g"), model.DateSignedString);
    }
}
