/*
 * EmptyResult is a UIModel subclass with no members of its own.
 */
using UnityEngine;

namespace Calrorio.DataConnection.Presenter {
    public class EmptyResult : UIModel {

    }
}
