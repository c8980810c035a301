using System;
using System.Collections.Generic;
using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Configuration {
  /// <summary>Tipos de datos que existen</summary>
  public enum ConfigurationKindEnum {
    /// <summary>Valores numéricos</summary>
    Numeric,
    /// <summary>Valores alfanumericos</summary>
    AlphaNumeric,
    /// <summary>Valores fecha y hora</summary>
    DateTime,
    /// <summary>Valores booleanos</summary>
    Boolean,
    /// <summary>Valores lista</summary>
    List,
    /// <summary>Valores numéricos de retraso en lectura continua</summary>
    NumericContinuousBarcodeDelay,
    /// <summary>Valor lista de menú main frecuentes</summary>
    ListFrequentMenus,
    /// <summary>Valores lista de dispositivos bluetooth</summary>
    ListBluetoothDevices,
    /// <summary>Valores numéricos de notificación de tiempo de vencimiento</summary>
    NumericDueNotification,
    /// <summary>Valores numéricos de timeout de lectura de código de barras</summary>
    NumericBarcodeTimeout,
    /// <summary>Valor numérico de tiempo de parada entre paradas en vehículos</summary>
    NumericVehiclesStopTime,
    /// <summary>Valor numérico del tiempo entre paradas en dos vehículos consecutivos para simular</summary>
    NumericVehicleTimeBetweenStops,
    /// <summary>Valor numérico de tiempo por bulto (en minutos) para planificación de ruta</summary>
    NumericPlannedRouteTimeByParcel,
    /// <summary>Valor numérico de tiempo por parada (en minutos) para planificación de ruta</summary>
    NumericPlannedRouteTimeByRouteStop,
    /// <summary>Valor numérico de hora de inicio de planificación de ruta</summary>
    NumericPlannedRouteStartTime,
    /// <summary>Valor numérico de factor de velocidad de planificación de ruta con furgoneta</summary>
    NumericRoutePlanningSpeedFactorSmallTruck,
    /// <summary>Valor numérico de factor de velocidad de planificación de ruta con coche</summary>
    NumericRoutePlanningSpeedFactorCar,
    /// <summary>Valor numérico de factor de velocidad de planificación de ruta con patinete</summary>
    NumericRoutePlanningSpeedFactorScooter,
    /// <summary>Valor numérico de factor de velocidad de planificación de ruta a pie</summary>
    NumericRoutePlanningSpeedFactorFoot,
    /// <summary>Valor numérico de factor de velocidad de planificación de ruta con bicicleta</summary>
    NumericRoutePlanningSpeedFactorBike
  }
}
