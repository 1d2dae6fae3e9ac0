/*
 * Declares a void callback signature that receives an Account.
 */
using UnityEngine;

public delegate void AccountEventHandler(Account account);
