/*
 * EliteMember and Elite alias 1 and 2, and Anonymous is -1.
 */
namespace Cytavan.Models.Enums;

public enum AccountTypes
{
	Free =0,
	Premium =1,
	Team =2,
	EliteMember = Premium,
	Elite = Team,
	Anonymous = -1
}
