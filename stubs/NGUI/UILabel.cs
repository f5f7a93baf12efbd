// NGUI
