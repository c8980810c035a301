using System.Collections.Generic;
using JalvaNex.Plugins.Barcode.ProductBarcodes;

namespace JalvaNex.Plugins.Barcode.ProductBarcodes
{
    //Faz um parse do parametro de tratamento, e verifica se um determinado produto tem que utilizar o parametro de tratamento especifico
    //no caso do attrUso existir, fica a verificar se na CPRODUTO existe def do attrUso com os valores special do attrUso e substitui o parametro de tratamento em vigor para o produto.
    public class EAN128Manager
    {
        private string _processParameter;
        private string _usageParameter;
        private EAN128UsageParameter _usage;
        private EAN128ProcessParameter _processing;

        //parametro de utilização, e parametro de tratamento default
        //caso, seja passado a classe attrUso e o valor para o produto, aplica-se a frequencia ao parametro de tratamento e devolve-o novamente
        public EAN128UsageParameter Usage
        {
            get { return _usage; }
        }

        public EAN128ProcessParameter Processing
        {
            get { return _processing; }
        }

        public EAN128Manager(string processParameter, string usageParameter)
        {
            _processParameter = processParameter;
            _usageParameter = usageParameter;
            _processing = new EAN128ProcessParameter(_processParameter);

            // The usage parameter is always parsed; without a quantity AI it is kept only when it
            // names an exception attribute (checked below).
            _usage = new EAN128UsageParameter(_usageParameter);
            
            //caso não exista attrUso no produto, e tiver a capacidade de detectar a quantidade,isentar do usage
            //usage ignorado, pois não interessa a quantidade lida for utizada no produto, nem tiver prioridade pra qualquer outro,
            if (!_processing.IaQtyValid && string.IsNullOrEmpty(_usage.IdExceptionAttribute))
            {
                _usage = EAN128UsageParameter.Empty;
            }
            
        }

        public void SetProduct(string refProduct, Dictionary<string, string> attributes)
        {
            if (string.IsNullOrEmpty(refProduct))
                return;
            // An unused usage skips both the exception override and the characteristic check.
            if(_usage.UsageType == UsageTypeEnum.NotUsed)
                return;

            if (!string.IsNullOrEmpty(_usage.IdExceptionAttribute))
            {
                if (attributes.ContainsKey(_usage.IdExceptionAttribute))
                {
                    //existe uma caracteristica de exceção no produto
                    var _exceptionParseParameter = new EAN128ProcessParameter(attributes[_usage.IdExceptionAttribute]);
                    
                    // An exception parameter replaces the default only if it names a quantity AI
                    // of its own.
                    if (_exceptionParseParameter.IaQtyValid)
                        _processing = _exceptionParseParameter;
                }
            }
            
            //IA de quantidade valida, e tem que verificar a utilização da caracteristica
            if (_processing.IaQtyValid)
            {
                //verificar se tem a utilização do atributo
                if (_usage.HasCharacteristic)
                {
                    var _ok = false;
                    //verificar se o produto tem a caracteristica de accionamento, e um dos valores..
                    _ok = attributes.ContainsKey(_usage.IdAttribute);
                    if (_ok)
                        _ok = _usage.Values.Contains(attributes[_usage.IdAttribute]);

                    // Marks the usage unused when the product lacks the triggering attribute or
                    // its value is not in the allowed list.
                    if (!_ok)
                        _usage.UsageType = UsageTypeEnum.NotUsed;
                }
            }
            else
            {
                //o attrUso não interessa, caso o parametro de tratamento padão não tenha IA de qtde utiliza as exceptions, e estas apenas com attruso são utilizadas
                _usage = EAN128UsageParameter.Empty;
            }
        }

    }
}
