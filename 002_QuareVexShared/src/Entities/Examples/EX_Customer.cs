/*
 * Customer entity that generates a GUID string Id and a UTC creation time when constructed, and
 * copies edits from EX_CustomerEditModel.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using QuareVex.Shared.Entities.Base;
using QuareVex.Shared.Models.Examples;

namespace QuareVex.Shared.Entities.Examples
{
    public class EX_Customer : IBaseEntity<string>
    {
        [Key]
		[Required]
		public string Id { get; set; } = Guid.NewGuid().ToString();

		[Required]
		public DateTime DateCreatedUtc { get; set; } = DateTime.UtcNow;

		public DateTime? DateDeletedUtc { get; set; }

		public bool IsActive { get; set; }

		[Required]
		[MaxLength(200)]
		public string FirstName { get; set; }

		[Required]
		[MaxLength(200)]
		public string LastName { get; set; }

		[Required]
		[MaxLength(200)]
		public string Email { get; set; }

		[NotMapped]
		public string FullName => FirstName + " " + LastName;

		/// <summary>
		/// Id is overwritten from the model as well, while the date fields are left unchanged.
		/// </summary>
		public void ApplyChangesFrom(EX_CustomerEditModel model)
		{
			Id = model.Id;
			FirstName = model.FirstName;
			LastName = model.LastName;
			IsActive = model.IsActive;
			Email = model.Email;
		}
	}
}
