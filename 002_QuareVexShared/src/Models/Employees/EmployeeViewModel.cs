/*
 * An employee's id, first name and last name.
 */
namespace QuareVex.Shared.Models.Employees;

public class EmployeeViewModel
{
    public string Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
}
