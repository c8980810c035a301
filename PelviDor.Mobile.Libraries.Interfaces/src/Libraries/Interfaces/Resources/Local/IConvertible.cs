/*
 * Two-way mapping between a business entity T and its database form TDB.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Resources.Local {

	public interface IConvertible<T, TDB> {
		TDB ConvertBusinessToDB(T entity);
		T ConvertDBToBusiness(TDB entity);
	}
}
