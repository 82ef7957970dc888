MODULE MainModule
	PROC main()
		TPWrite "Hello";
	ENDPROC
ENDMODULE
